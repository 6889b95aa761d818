/*
 * Sends gameplay events to Fabric Answers: collection views, finished colorings, shares and
 * content unlocks, each built into a name string or a property dictionary from numeric ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fabric.Answers;

public class AnalyticsController : MonoBehaviour {
	private string[] collectionLabels = { "Love" , "Mandala" , "Nature" , "Abstraction" , "Dessert" , "Easter" , "Pets" , "People", "Halloween", "Winter", "ValentionesDay", "Spring", "Summer", "Autumn"};

	public void LogContentView(int collectionID) {
		// The collection id becomes the content name; the other fields are left null.
		Answers.LogContentView("" + collectionID, null, null, null);
	}

	public void LogColoringEnd(int collectionID, int imageID, double timeSpent, bool wasShared) {
		// Reports a finished coloring as a level end, with the time spent and wasShared passed in
		// the score and success positions.
		Answers.LogLevelEnd("Collection " + collectionID + ", image " + imageID, timeSpent, wasShared, null);
	}

	public void LogShare(int collectionID, int imageID, int textureID) {
		string eventName = "SharedImage";
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("Image ", "Collection " + collectionID + ", image " + imageID);
		eventProperties.Add("Texture", "" + textureID);
		Answers.LogCustom(eventName, eventProperties);
	}

	public void LogUnlockedContent(UnlockType type, string contentID) {
		string eventName = "UnlockedContent";
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		// ToString sends the enum member name rather than its number.
		eventProperties.Add("Type", type.ToString());
		eventProperties.Add("ID", contentID);
		Answers.LogCustom(eventName, eventProperties);
	}
	
	public void LogAdsClick() {
		Answers.LogCustom("NativeBannerClicked", null);
	}
}
