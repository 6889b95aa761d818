/*
 * Schedules and cancels Android local notifications through a Java helper class, reached via
 * Unity's AndroidJavaClass bridge. NotifyMe builds an intent aimed at the Unity player activity
 * and asks the helper to fire after a delay, returning the ID the helper gives back. CancelNotify
 * passes such an ID back to cancel it. Both methods first fetch the current activity from
 * UnityPlayer.
 */
using System;
using UnityEngine;

public static class Notifyer
{
    public static string NotifyMe(long afterMillis, string imageName, string color, string title, string text)
    {
        try
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaClass unitypalyerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");


            AndroidJavaObject intentOject = new AndroidJavaObject("android.content.Intent", activity, unitypalyerActivity);

            AndroidJavaClass notifyUtils = new AndroidJavaClass("com.velvodor.notifylib.NotifyHelper");

            // The delay is sent as a millisecond string, and the action name is the app identifier
            // followed by .NOTIFY.
            string notifyId = notifyUtils.CallStatic<string>("startAfter", activity, afterMillis.ToString(), Application.identifier + ".NOTIFY", intentOject, imageName, color, title, text);

            return notifyId;
        }
        catch (Exception)
        {

        }
        // Any exception yields null in place of an ID.
        return null;
    }

    public static void CancelNotify(string notifyId)
    {
        try
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaClass unitypalyerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass notifyUtils = new AndroidJavaClass("com.velvodor.notifylib.NotifyHelper");

            notifyUtils.CallStatic("cancel", activity, notifyId);
        }
        catch (Exception e)
        {
            // Failures here are only logged, never rethrown.
            Debug.Log("NotifyError " + e.StackTrace);
        }
    }
}
