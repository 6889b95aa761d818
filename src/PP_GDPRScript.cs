/*
 * Chooses at start whether the privacy-policy object or the GDPR consent object is shown, based on
 * stored PlayerPrefs keys.
 */
using UnityEngine;

public class PP_GDPRScript : MonoBehaviour {    
	public GameObject PP;
	public GameObject GDPR;
	void Start () {

		// A stored 1 shows PP and hides GDPR, and any other value does the reverse. With no flag,
		// GDPR shows only if result_gdpr exists; otherwise both objects stay as they are. PP may
		// be null, but GDPR may not.
		if (PlayerPrefs.HasKey ("isNotNeedtoShowGPDR"))
		{
			if (PlayerPrefs.GetInt ("isNotNeedtoShowGPDR") == 1) 
			{
                if (PP != null)
                {
                    PP.SetActive (true);
                }
                GDPR.SetActive (false);
			} 
			else
			{
                if (PP != null)
                {
                    PP.SetActive (false);
                }
                GDPR.SetActive (true);
			}
		} 
		else
		{
			if( PlayerPrefs.HasKey("result_gdpr") )
			{
                if (PP != null)
                {
                    PP.SetActive (false);
                }
                GDPR.SetActive (true);
			}
		}

	}
	}
