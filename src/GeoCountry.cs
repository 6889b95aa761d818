/*
 * Looks up the player's country through a web request on first start and decides whether the
 * consent panel is needed. The country code from the JSON reply is matched against a fixed list: a
 * match keeps the consent flow, and any other result starts ads straight away. A failed request
 * falls back to showing the consent panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class GeoData
{
    public string countryCode;
}
public class GeoCountry : MonoBehaviour
{
    public GameObject gpdrPanel;
    public GameObject PPButton;
    public GameObject GDPRButton;

    string[] countries = new string[] { "BE", "GR", "LT", "PT", "BG", "ES", "LU", "RO", "CZ", "FR", "HU", "SI", "DK", "HR", "MT", "SK", "DE", "IT", "NL", "FI", "EE", "CY", "AT", "SE", "IE", "LV", "PL","GB", "CH", "NO", "IS", "LI" };
    // Start is called before the first frame update
    void Start()
    {
        // Once an answer is stored, the lookup is skipped entirely.
        if (!PlayerPrefs.HasKey("result_gdpr"))
        {
            StartCoroutine(GetText());
        }
    }
    IEnumerator GetText()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://ip-api.com/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            if (!PlayerPrefs.HasKey("result_gdpr"))
            {
                gpdrPanel.SetActive(true);
            }
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);

           string json = www.downloadHandler.text;
            GeoData geoData = JsonUtility.FromJson<GeoData>(json);
            bool hide = false;
            foreach (string country in countries)
            {
                
                // A null countryCode never matches, since CompareTo with null returns a positive
                // value.
                if (country.CompareTo(geoData.countryCode) == 0)
                {

                    hide = true;
                   
                }
            }

            if (hide)
            {
                if (!PlayerPrefs.HasKey("result_gdpr"))
                {
                   
                    gpdrPanel.SetActive(true);
                }
                GDPRButton.SetActive(true);
                // PPButton may be unassigned, so it is toggled only when set.
                if (PPButton)
                {
                    PPButton.SetActive(false);
                }
            }
            else
            {
                // Outside the list the flag is stored and ads start without asking.
                PlayerPrefs.SetInt("isNotNeedtoShowGPDR", 1);
                GDPRButton.SetActive(false);
                if (PPButton)
                {
                    PPButton.SetActive(true);
                }

                GameController.Instance.ads.Init();
            }

        }
        www.Dispose();
    }
}
