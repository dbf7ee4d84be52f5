/*
 * Tracks per-game scene bundle downloads, with callers polling RequestGameScene, which starts a
 * cached or permitted download and reports its state as an integer code. StartDownloading grants
 * permission and triggers a request. CancelDownloadPermissions withdraws every grant and forgets
 * cache lookups. ResetCorruptedDownload drops a failed entry so the next request starts over.
 * OnDestroy releases every download handle and loaded bundle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ASSETLOADER {

	Dictionary<GAMETYPE, WWW> CharacterDownloads = new Dictionary<GAMETYPE, WWW>();
	
	Dictionary<GAMETYPE, WWW> SceneDownloads = new Dictionary<GAMETYPE, WWW>();
	/// <summary>
	/// Memoizes IsCached per game so the cache check runs once until CancelDownloadPermissions
	/// clears it.
	/// </summary>
	Dictionary<GAMETYPE, bool> SceneCached = new Dictionary<GAMETYPE, bool>();
	/// <summary>
	/// Real time of the last disposal of a failed download, used to throttle disposal to once every
	/// 5 seconds.
	/// </summary>
	Dictionary<GAMETYPE, float> ErrorTimes = new Dictionary<GAMETYPE, float>();
	Dictionary< GAMETYPE, AssetBundle> SceneBundles = new Dictionary<GAMETYPE, AssetBundle>();
	/// <summary>
	/// Only a true entry lets an uncached bundle start downloading; each failure path resets it to
	/// false.
	/// </summary>
	Dictionary< GAMETYPE, bool> DownloadPermissions = new Dictionary<GAMETYPE, bool>();

    public static string urlroot
    {
        get
        {
            if (ASSETVERSIONING.HasVersionInfoMELBEVIA())
                return urlrootMELBEVIA;
            else
                return urlrootNVIDIA;
        }
    }

    public static string urlrootNVIDIA { get { return "http://download.nvidia.com/tegrazone/payload/" + PERSISTANTCONTROL.GetUrlUserName() + "/" + PERSISTANTCONTROL.GetUrlSubFolder() + "/"; } }
    public static string urlrootMELBEVIA { get { return "http://www.welnerel.co.uk/~" + PERSISTANTCONTROL.GetUrlUserName() + "/" + PERSISTANTCONTROL.GetUrlSubFolder() + "/"; } }
    
	/// <returns>0 = VERSION INFO NOT LOADED, 1 = NOT CACHED, 2 = PROGRESS REQ, 3 = DONE, 4 = ERROR</returns>
	public int RequestGameScene(GAMETYPE gt) {
		if(TYPELOOKUP.IsGameBundledFree(gt)) {
			return 3;
		}
		if(gt<GAMETYPE.GAME_NUMGAMES) {
			if(SceneDownloads.ContainsKey(gt)) {
				// A null download or null bundle marks a failed entry; it keeps returning 4 until
				// ResetCorruptedDownload removes the key.
				if(SceneDownloads[gt] == null || (SceneBundles.ContainsKey(gt) && SceneBundles[gt] == null)) {
					if(DownloadPermissions.ContainsKey(gt)) {
						DownloadPermissions[gt] = false;
					}
					return 4;
				}
				if(SceneDownloads[gt].error!=null) {
					// The first error, or one 5 or more seconds after the last disposal, disposes
					// and nulls the handle; later calls then take the null branch above.
					if(!ErrorTimes.ContainsKey(gt) || Time.realtimeSinceStartup-ErrorTimes[gt] >= 5) {
						PERSISTANTCONTROL.AndroidDebugLog2("Error on download: "+SceneDownloads[gt].error+"\nRestarting..");
						SceneDownloads[gt].Dispose();
						SceneDownloads[gt] = null;
						ErrorTimes[gt]  = Time.realtimeSinceStartup;
					} 
					if(DownloadPermissions.ContainsKey(gt)) {
						DownloadPermissions[gt] = false;
					}
					return 4;
				}
				if(SceneDownloads[gt].isDone) {
					// The bundle is read again on every call once done; null means the download
					// finished but no bundle could be built.
					SceneBundles[gt] = SceneDownloads[gt].assetBundle;
					if(SceneBundles[gt] == null) {
						PERSISTANTCONTROL.AndroidDebugLog2("Asset Bundle Was Corrupt!");
						if(DownloadPermissions.ContainsKey(gt)) {
							DownloadPermissions[gt] = false;
						}
						return 4;
					}
					return 3;
				} else {
					return 2;
				}
			} else if(ASSETVERSIONING.HasVersionInfo()) {
				bool cached = false;
				if(SceneCached.ContainsKey(gt)) {
					cached = SceneCached[gt];
				} else {
					cached =IsCached(gt);
					SceneCached[gt] = cached;
				}
				if(cached) {
					// A cached bundle loads without needing download permission.
					SceneDownloads[gt] = WWW.LoadFromCacheOrDownload(urlroot + ASSETVERSIONING.GetBundleName(gt), ASSETVERSIONING.GetVersion(gt));
					return 2;
				} else {
					if(DownloadPermissions.ContainsKey(gt) && DownloadPermissions[gt]) {
						SceneDownloads[gt] = WWW.LoadFromCacheOrDownload(urlroot + ASSETVERSIONING.GetBundleName(gt), ASSETVERSIONING.GetVersion(gt));
						return 2;
					}
					return 1;
				}
			} else {
				return 0;
			}
		} else {
			return -1;
		}
	}

	public bool IsCached(GAMETYPE gt) {
		return Caching.IsVersionCached(urlroot + ASSETVERSIONING.GetBundleName(gt), ASSETVERSIONING.GetVersion(gt));
	}

	public void StartDownloading(GAMETYPE gt) {
		DownloadPermissions[gt] = true;
		// With permission now set, the request call itself starts the download when version info
		// is loaded.
		if(RequestGameScene(gt) == 1) {
			SceneDownloads[gt] = WWW.LoadFromCacheOrDownload(urlroot + ASSETVERSIONING.GetBundleName(gt), ASSETVERSIONING.GetVersion(gt));
		}
	}

	/// <summary>
	/// Downloads already in progress keep running; only future starts need permission again.
	/// </summary>
	public void CancelDownloadPermissions() {
		DownloadPermissions.Clear();
		SceneCached.Clear();
	}

	public void ResetCorruptedDownload(GAMETYPE gt) {
		if(SceneDownloads.ContainsKey(gt)) {
			SceneDownloads.Remove(gt);
		}
		if(SceneBundles.ContainsKey(gt)) {
			SceneBundles.Remove(gt);
		}
	}

	public float GetGameProgress(GAMETYPE gt) {
		// A missing, null or failed download reports 0 progress.
		if(SceneDownloads.ContainsKey(gt) && SceneDownloads[gt] != null && SceneDownloads[gt].error==null) {
			return SceneDownloads[gt].progress;
		} else {
			return 0f;
		}
	}

	public int GetGameSize(GAMETYPE gt) {
		return ASSETVERSIONING.GetSize(gt);
	}

	public void OnDestroy() {
		
		foreach(WWW www in SceneDownloads.Values) {
			if(www!=null) {
				www.Dispose();
			}
		}
		foreach(WWW www in CharacterDownloads.Values) {
			if(www!=null) {
				www.Dispose();
			}
		}
		foreach(AssetBundle ab in SceneBundles.Values) {
			if(ab!=null) {
				// Passing true also destroys objects already loaded from the bundle.
				ab.Unload(true);
			}
		}
	}
}
