/*
 * Wraps native functions, resolved through DllImport("__Internal") from code linked into the
 * player binary as on iOS, in public static C# methods. Each public wrapper except IconBadgeNum
 * passes its arguments unchanged to one native entry point and returns that call's result.
 * GetDeviceKeyChain also writes a log line, and IconBadgeNum calls nothing. The class keeps no
 * state and enforces no call order, so any ordering between the pay-center calls is left to the
 * native side.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class MiniPlugin
{
	/// <summary>
	/// The string returned here is marshalled from native memory, and it is the only native call
	/// that GetDeviceKeyChain reaches.
	/// </summary>
	[DllImport("__Internal")]
	static extern string _JustTestString();

	[DllImport("__Internal")]
	static extern void _InitPayCenter(
        string gameName,
        string userId,
        string userName,
        string ucode,
        string lng,
        string gs);
    
    [DllImport("__Internal")]
	static extern void _showPayCenter();
    
    /// <summary>
    /// The delay goes across as a string rather than a number, so any parsing and range checks
    /// happen in native code.
    /// </summary>
    [DllImport("__Internal")]
	static extern void _CreateLocalNotification(
        string delayTime,
        string msg,
        string tag,
        int repeatType);
    
    [DllImport("__Internal")]
	static extern void _CancelLocalNotification();
    
    [DllImport("__Internal")]
	static extern void _ReadFile(string path ,string gameObject , string method );
    
    [DllImport("__Internal")]
	static extern void _Log(string str);
    
    [DllImport("__Internal")]
    static extern void _IconBadgeNum();
    
    [DllImport("__Internal")]
    static extern void _UpdateApp(string url);
    
    /// <summary>
    /// The result is a float, so a version with two dots cannot be represented in full.
    /// </summary>
    [DllImport("__Internal")]
    static extern float _getIOSVersion();

    public static float getIOSVersion(){
        return _getIOSVersion();
    }

    public static void IconBadgeNum(){
       
    }

    public static void UpdateApp(string url){
        _UpdateApp(url);
    }
	/// <summary>
	/// Logs through Unity before the native call, so each call leaves a line in the player log even
	/// if the native side fails.
	/// </summary>
	public static string  GetDeviceKeyChain()
	{
		Debug.Log("In MiniPlugin Class calling");
		return _JustTestString();
	}

    #region Other Im Plugin
      public static void InitPayCenter(
          string gameName,
          string userId,
          string userName,
          string ucode,
          string lng,
          string gs ){
          _InitPayCenter( gameName, userId, userName, ucode, lng, gs );
      }
    
      public static void ShowPayCenter(){
          _showPayCenter(); 
      }
    
      public static void SetNotification(
          string delayTime,
          string msg,
          string tag,
          int repeatType){      
          _CreateLocalNotification(delayTime, msg, tag, repeatType);
      }
    
      public static void CancelAllNotification(){
          _CancelLocalNotification();
      }
    
      public static void Log(string str){
          _Log(str);
      }
    
      /// <summary>
      /// Returns nothing, so a result can only come back through whatever the native side does with
      /// the GameObject and method names passed here.
      /// </summary>
      public static void ReadFile(string path ,string gameObject , string method ){
          _ReadFile( path, gameObject, method );
      }
    #endregion
}
