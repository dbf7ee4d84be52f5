/*
 * Runs once on Awake. It creates the level-details, persistent-control and in-app-billing objects,
 * each only when no object with its matching tag exists yet. It copies the URL settings into
 * PERSISTANTCONTROL statics, then destroys its own object.
 */
using UnityEngine;

public class PERCONTLOADER : MonoBehaviour
{
	public GameObject MobileDetails;
	public GameObject PerContPref;
	public GameObject InAppBillingPref;
	
	void Awake()
	{
		if ( GameObject.FindGameObjectsWithTag("LevelDetails").Length == 0 )
		{
			GAMEAVAILABILITYSETUP.Setup();
			Object mdetails = Instantiate(MobileDetails);
			// Kept alive across scene loads.
			DontDestroyOnLoad(mdetails);
		}
		
		if (GameObject.FindGameObjectsWithTag("PersistantControl").Length == 0)
		{
			GameObject perCont;
			perCont = Instantiate( PerContPref ) as GameObject;

            // The new instance's inspector values are copied into statics, which can be read
            // without a reference to the instance.
            PERSISTANTCONTROL.s_UrlUserName = perCont.GetComponent<PERSISTANTCONTROL>().m_UrlUserName;
            PERSISTANTCONTROL.s_UrlSubFolder = perCont.GetComponent<PERSISTANTCONTROL>().m_UrlSubFolder;
            PERSISTANTCONTROL.AndroidDebugLog("Url Username/SubFolder set to "+PERSISTANTCONTROL.s_UrlUserName+"/"+ PERSISTANTCONTROL.s_UrlSubFolder);
		}
		
		if (GameObject.FindGameObjectsWithTag("InAppBillingObject").Length == 0)
		{
            Instantiate( InAppBillingPref );
        }


        Destroy(this.gameObject);
	}
}
