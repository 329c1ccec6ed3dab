/*
 * Reads text files from disk and text assets from Resources, returning raw text, parsed JSON, or
 * selected lines. The script-reading path runs LoadScript → _readFile → ReadScript →
 * hasChineseWord. LoadScript starts the read as a coroutine on a single FileUtils component, which
 * Instance finds in the scene or creates on first use. ReadScript keeps only lines holding a CJK
 * ideograph before any "//", keyed by their line number.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class FileUtils : MonoBehaviour
{
	public delegate void OnScriptLoad(Dictionary<string, string> asset);
	#region 实用函数

	//=====================================BEGIN=读取UI脚本资源相关==============================================
	private static FileUtils _instance = null;

	/// <summary>
	/// Looks the component up once with FindObjectOfType and creates a new GameObject only when
	/// none exists; later calls return the cached reference.
	/// </summary>
	public static FileUtils Instance
	{
		get
		{
			if (_instance == null)
			{
				//查找游戏中是否已存在此类型的对象
				_instance = FindObjectOfType(typeof(FileUtils)) as FileUtils;
				if (_instance == null)
				{
					//尚未存在则创建并初始化
					GameObject obj = new GameObject();
					_instance = obj.AddComponent<FileUtils>();
				}
				//缓存创建的单体对象
				_instance.gameObject.name = "FileUtils";
			}
			return _instance;
		}
	}

	void Start()
	{

	}

	public static void LoadScript(string fileName, OnScriptLoad cb)
	{
		// _readFile never yields a value, so the whole read and the callback finish inside this
		// StartCoroutine call rather than on a later frame.
		Instance.StartCoroutine(Instance._readFile(fileName, cb));
	}

	IEnumerator _readFile(string fileName, OnScriptLoad cb)
	{
		// A null callback ends the coroutine before any file access, so nothing is read.
		if (ReferenceEquals(cb, null))
		{
			yield break;
		}
		//构造文件名字
		string assetName = Application.dataPath + "/Scripts/" + fileName;
		//读取资源
		cb(ReadScript(assetName));

	}

	//读取UI脚本
	public static Dictionary<string, string> ReadScript(string fileName)
	{
		// Keys are 1-based line numbers as strings. A file with lines "a", "中文" and "b" yields
		// {"2": "中文"}, and a missing file yields an empty dictionary.
		Dictionary<string,string> tDic = new Dictionary<string, string>();

		int iLine = 0;

		if (File.Exists(fileName))
		{
			StreamReader streamReader = File.OpenText(fileName);

			string strLine = streamReader.ReadLine();
			iLine++;

			while (strLine != null)
			{
				//循环读取有中文的内容字符串
				if(hasChineseWord(ref strLine) && !tDic.ContainsKey(iLine.ToString()))
				{
					tDic[iLine.ToString()] = strLine;
				}

				strLine = streamReader.ReadLine();
				iLine++;
			}
			streamReader.Close();
		}
		else
		{
			Debug.Log("file not exist" + ": " + fileName);
		}
		return tDic;
	}

	//判断一个字符窜是否存在中文字符
	private static bool hasChineseWord(ref string strScript)
	{
		//Unicode范围:中文
		int start = System.Convert.ToInt32("4e00", 16);
		// The range U+4E00..U+9FFF is the CJK Unified Ideographs block.
		int end = System.Convert.ToInt32("9fff", 16);
		int unicode = 0;

		// The scan stops at the first "//". The line `x = 1; // 注释` returns false, while `s =
		// "中文"; // note` returns true because the ideograph comes first.
		for(int i = 0 ; i < strScript.Length ; i++)
		{
			//对执行脚本分析时,后面是注释的情况
			if(strScript.Substring(i).StartsWith("//"))
				return false;

			unicode = char.ConvertToUtf32(strScript,i);
			//判断是否是中文
			if(unicode >= start && unicode <= end)
				return true;
		}
		return false;
	}

	public static string ReadFile(string fileName)
	{
		// Starts as null, so both a missing file and an empty file return null. Lines are joined
		// with no separator: "ab" and "cd" become "abcd".
		string strFile = null;
		if (File.Exists(fileName))
		{
			StreamReader streamReader = File.OpenText(fileName);
			string Line = streamReader.ReadLine();
			while (Line != null)
			{
				strFile += Line;
				Line = streamReader.ReadLine();
			}
			streamReader.Close();
		}
		else
		{
			Debug.Log("file not exist" + ": " + fileName);
		}
		return strFile;
	}


	public static void Write(string str)
	{
	}

	public static void Write(string str,string fileName)
	{
	}

	//=====================================END=读取UI脚本资源相关==============================================

	public static string ReadResourceText(string fileName)
	{
		// The name is a path under a Resources folder without its extension; Resources.Load
		// returns null when nothing matches.
		TextAsset textAsset = Resources.Load(fileName) as TextAsset;
		if (textAsset == null)
		{
			return null;
		}
		
		string text = textAsset.text;
		// The text is copied out before the asset is unloaded, so the returned string stays valid.
		Resources.UnloadAsset(textAsset);
		return text;
	}

	public static JsonData ReadResourceTextToJson(string fileName)
	{
		String data = ReadResourceText(fileName);
		JsonData data1 = JsonMapper.ToObject(data);
		return data1;
	}
	#endregion
}
