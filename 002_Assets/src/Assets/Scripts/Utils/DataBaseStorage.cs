/*
 * Stores string values as UTF-8 text files under Application.persistentDataPath, one per key,
 * named key + "_" + game name + ".txt". Each GameClient game name therefore keeps separate values.
 * HasKey checks for a value by opening the file and closing it.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class DataBaseStorage
{
	public static bool HasKey(string key)
	{
		FileStream fs = null;
		try
		{
			fs = File.OpenRead(Application.persistentDataPath + "/" + key + "_" + GameClient.Instance.m_strGameName + ".txt");
		}
		catch(FileNotFoundException ex)
		{
			//文件不存在也是可以的，只是返回值为false
			Debug.Log(ex.Message);
			// Only FileNotFoundException is caught; other IO exceptions reach the caller.
			return false;
		}

		if (fs == null)
			return false;
		fs.Close();
		return true;
	}

	public static bool DeleteKey(string key)
	{
		try
		{
			File.Delete(Application.persistentDataPath + "/" + key + "_" + GameClient.Instance.m_strGameName + ".txt");
		}
		catch (FileNotFoundException ex)
		{
			//可以尝试删除一个不存在的文件,不影响删除功能
			Debug.Log(ex.Message);
			return false;
		}
		return true;
	}

	public static string GetString(string key)
	{
		FileStream fs = null;

		try
		{
			//将游戏名加入文件名中
			fs = File.OpenRead(Application.persistentDataPath + "/" + key + "_" + GameClient.Instance.m_strGameName + ".txt");
		}
		catch(FileNotFoundException ex)
		{
			//文件不存在也是可以的，只是返回值为null
			Debug.Log(ex.Message);
			return null;
		}

		if (fs == null)
			return null;
		byte[] bytes = new byte[fs.Length];
		// Reads the whole file with a single Read call sized to its length.
		fs.Read(bytes, 0, (int)fs.Length);
		fs.Close();
		// Decodes the whole buffer as UTF-8, matching the encoding SetString writes.
		return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
	}

	public static void SetString(string key, string str)
	{
		FileStream fs = null;
		byte[] bytes = Encoding.UTF8.GetBytes(str);

		//将游戏名加入文件名中
		fs = File.Open(Application.persistentDataPath + "/" + key + "_" + GameClient.Instance.m_strGameName + ".txt", FileMode.Create, FileAccess.Write);

		fs.Write(bytes, 0, bytes.Length);
		fs.Flush();
		fs.Close();
	}
}
