/*
 * Presents a static tracking API in which every method has an empty body. Calls such as start,
 * sendEvent or sendPayment compile and return at once with no effect.
 */
using UnityEngine;

public class Partytrack {

    /// <summary>
    /// These are not readonly, so any caller can reassign them for all later readers.
    /// </summary>
    public static string UUID = "uuid";

    public static string UDID = "udid";

    public static string ClientID = "client_id";

	public static void start(int app_id , string app_key){
	}

	public static void openDebugInfo(){
	}

	public static void setConfigure(string name,string svalue){
	}

	public static void sendEvent(int event_id){
	}

	public static void sendEvent(string event_name){
	}

	public static void sendPayment(string item_name , int item_num , string item_price_currency , double item_price){
	}

	public static void disableAdvertisementOptimize(){
	}
}
