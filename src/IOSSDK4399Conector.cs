/*
 * Static SDK entry points for login, logging, sharing, photos, voice, device queries, the store,
 * accounts and payment. InternetReachability is the only method that returns a value, passing on
 * Unity's Application.internetReachability. The other methods are void and take only strings or
 * nothing.
 */
using UnityEngine;
using System;

public class IOSSDK4399Conector
{
	public static void Init()
	{
	}

	public static void SetUnityMsgReceiver(string msgReceiver)
	{
	}

	public static void Login()
	{
	}

	public static void SelectServerLog(string serverId)
	{
	}

	public static void RoleLevelupLog(string level)
	{
	}

	public static void CreateRoleLog(string roleName, string serverId)
	{
    }

	public static void AfterLoginLog(string roleId, string roleName, string serverName, string roleLevel)
	{
    }

	/// <summary>
	/// Values such as role level arrive as strings, so callers convert numbers before calling.
	/// </summary>
	public static void GetShareData(string roleId , string roleName , string serverName , string roleLevel , string shareType , string shareScene)
	{
	}

	public static void InitShareData(string roleId,string roleName,string serverName,string roleLevel)
	{
	}

	public static void GetSharePhotoWithAction(string roleID, string action, string rank, string length, string kill, string headUrl, string photoPath, string rank_text, string new_score, string shareType, string shareScene, string isKillNewScore, string isLengthNewScore)
	{
	}

	static public void ShareLinkToWecha(string title,string desc,string url,string iconName,string shareText){
		// Splits the icon path at each '/', so "ui/share/icon" gives three parts; a null iconName
		// throws NullReferenceException here.
		string[] pictureNames = iconName.Split ('/');
    }
    
    public static void ShowScorePanel(string projectName, string itunesUrl, string feedBackUrl)
    {
    }

	public static void TakePhoto(string name, string path)
	{
	}
	
	public static void LocalPhoto(string name, string path)
	{
	}
	
	public static void StartTalk(string path)
	{
	}
	public static void StopTalk()
	{
	}
	
	public static void PlayTalk(string path)
	{
	}
	
	public static void InitVoice(string serverID, string userID)
	{
	}
	public static void UploadVoice(string path, string vcode)
	{
	}
	public static void DownloadVoice(string vcode, string downloadPath, string downloadName)
	{
	}
	public static void ConvertPcmToMp3(string pcmPath)
	{
	}
	//网络状况
	public static NetworkReachability InternetReachability()
	{
		// Unity's reachability only reports the connection type (none, carrier data or local
		// network); it does not confirm that a given server can be reached.
		return Application.internetReachability;
	}
	
	public static void GetPhoneType()
	{
	}
	
	public static void GetNetWorkType()
	{
	}
	
	public static void GetUserLocation()
	{
	}
	
	public static void CopyToClipBoard(string text)
	{
	}
	
	public static void ExitGame()
	{
	}
	
	public static void OpenAppstore(string url)
	{
	}

	public static void OpenAccountSet()
	{
	}

	public static void ResetAccountSet()
	{
	}

	public static void OpenWebView()
	{
	}

	public static void OpenService()
	{
	}

	public static void SDKPay(string productStr, string serverId, string payInfo)
	{
	}

	public static void IsBindPhone()
	{
	}
}
