/*
 * Downloads a version list, a levelling data file and a video URL list through Unity's WWW,
 * keeping all state in static fields. Update advances the work one step per call, so the caller
 * must call Initialise and then call Update repeatedly. The version list comes first, and it is
 * fetched from two servers in turn so that the one with the higher levelling version can be kept.
 * Once that list is parsed the status becomes READY, which starts the levelling download (from the
 * server or a local cache) and then the URL download. Each stage has its own ERROR status with
 * timed retries, and the version stage finally falls back to a copy cached on disk.
 */
using UnityEngine;
using System.IO;


public static class ASSETVERSIONING //class that is able to check a WWW server containing the asset bundles to see what new versions are available
{
	/// <summary>
	/// Indices into the downloaded URL list; NUM_VIDEOS (3) is the number of entries, not an entry.
	/// </summary>
	public enum ASSETURLS
	{
		PROMO_VIDEO,
		FACEBOOK_MELBEVIA,
		FACEBOOK_BIGTOPTHD,

		NUM_VIDEOS
	}

    /// <summary>
    /// Version list on the first server; DoVersionInfoUpdate uses it while the attempt count is 0,
    /// 1 or 2.
    /// </summary>
    public static string sWWWVersionInfoNVIDIA { get { return ASSETLOADER.urlrootNVIDIA + "VersionInfo.txt"; } }
    /// <summary>
    /// Version list on the second server, used once the attempt count reaches 3.
    /// </summary>
    public static string sWWWVersionInfoMELBEVIA { get { return ASSETLOADER.urlrootMELBEVIA + "VersionInfo.txt"; } }
    /// <summary>
    /// The URL list always comes from ASSETLOADER.urlroot, whichever server supplied the versions.
    /// </summary>
    public static string sWWWAssetUrlInfo { get { return ASSETLOADER.urlroot + "VideoUrls.txt"; } }

    public static string sFTPVersionInfo { get { return PERSISTANTCONTROL.s_UrlSubFolder + "/VersionInfo.txt"; } }
    public static string sFTPAssetUrlInfo { get { return PERSISTANTCONTROL.s_UrlSubFolder + "/VideoUrls.txt"; } } 
    public static string sFTPLevellingInfo { get { return PERSISTANTCONTROL.s_UrlSubFolder + "/MobileLevelling.gsf"; } } 

	/// <summary>
	/// The last good version text is kept here, and RetryOrLoadFromVersionsCache reads it when
	/// every network attempt fails.
	/// </summary>
	public static string sCacheVersionInfo = Application.persistentDataPath+Path.DirectorySeparatorChar+"Versioning.txt";
	public static string sCacheAssetUrlInfo = Application.persistentDataPath+Path.DirectorySeparatorChar+"VideoUrls.txt";
	/// <summary>
	/// The levelling data and its version number are stored in separate files, so the cached
	/// version can be checked without reading the data.
	/// </summary>
	public static string sCacheLevellingInfo = Application.persistentDataPath+Path.DirectorySeparatorChar+"MobileLevelling.gsf";
	public static string sLevellingInfoVersion = Application.persistentDataPath+Path.DirectorySeparatorChar+"MobileLevellingVersion.txt";

	public const string sLocalBuildVersionInfo = "AssetBundles/VersionInfo.txt";
	public const string sLocalAssetUrlInfo = "AssetBundles/VideoUrls.txt";
	public const string sLocalLevellingInfo = "AssetBundles/MobileLevelling.gsf";

    public static string sUserName = "assetuser";
	public static string sPassword = string.Empty;

    private const int BUFFER_SIZE = 4096;

	/// <summary>
	/// The order matters: Initialise treats every value from ERROR_FIRST to ERROR_LAST as an error,
	/// so a new error state must stay inside that range.
	/// </summary>
	public enum STATUS
	{
		UNINITIALISED,
		UPDATE_REQUESTED,
		UPDATING_VERSIONS,
		UPDATING_URLS,
		UPDATING_LEVELLING,
		ERROR_VERSIONS,
		ERROR_URLS,
		ERROR_LEVELLING,
		READY,
		ERROR_FIRST = ERROR_VERSIONS,
		ERROR_LAST = ERROR_LEVELLING
	};

	/// <summary>
	/// Drives the state machine in Update; each stage sets READY on success so that the READY case
	/// can pick the next missing stage.
	/// </summary>
	static STATUS m_Status = STATUS.UNINITIALISED;
	static bool m_bHasVersioningInfo = false;
	static bool m_bHasAssetUrlInfo = false;
	static bool m_bHasLevellingInfo = false;

	/// <summary>
	/// Each stage has at most one download; it is disposed before being replaced and set to null
	/// once its result is used.
	/// </summary>
	static WWW m_VersionDownloader = null;
	static WWW m_AssetUrlDownloader = null;
	static WWW m_LevellingDownloader = null;
	/// <summary>
	/// True when the levelling download reads the local cache file, so ProcessLevellingInfo does
	/// not write that data back to the cache.
	/// </summary>
	static bool m_LevellingDownloaderUsedCache = false;

	/// <summary>
	/// Parallel arrays filled by ParseVersioningInfo and indexed by GAMETYPE; index 10 holds the
	/// levelling file's version, name and expected size.
	/// </summary>
	static int[] m_VersionNumbers = null;
	static string[] m_VersionFiles = null;
	static int[] m_VersionSizes = null;

	static string[] m_AssetUrls = null;

	public static string m_sError = null;
	public enum ERRORCODE
	{
		UNKNOWN,
		SERVERERROR,
		FTPERROR,
		HTTPERROR,
		FILEERROR
	}
	public static ERRORCODE m_iError = ERRORCODE.UNKNOWN;

	/// <summary>
	/// The version count also selects the server: values below 3 mean the first server and 3 or
	/// more mean the second.
	/// </summary>
	static int m_iVersionAttemptCount = 0;
	static int m_iUrlAttemptCount = 0;
	static int m_iLevellingAttemptCount = 0;

	static bool m_bHasVersioningInfoMELBEVIA = false;

    /// <summary>
    /// Set once the two servers' levelling versions have been compared, or once the fallback has
    /// picked a server; nothing resets it, so the comparison round happens only once.
    /// </summary>
    static bool m_bServerIsChosen = false;
    /// <summary>
    /// Levelling version reported by the first server, kept across retries; -1 means that server
    /// never answered successfully.
    /// </summary>
    static int m_NvidiaVersion = -1;

    static int[] m_BuildVersionNumbers = null;
    static int[] m_BuildVersionSizes = null;

    private static readonly System.Object m_FTPVersionInfoLock = new System.Object();
    static bool m_bAllowVersionEdit = true;

    /// <summary>
    /// realtimeSinceStartup stamps used to space out retries in the ERROR cases of Update.
    /// </summary>
    static float m_fTimeLastInitialised = 0.0f;
    static float m_fTimeOfUrlFail = 0.0f;
    static float m_fTimeOfLevellingFail = 0.0f;

	static bool m_bPreviouslyPlaying = false;

	public delegate void ERROR_UPDATE(string error);
	public delegate void PROGRESS_UPDATE(float perc);

	/// <summary>
	/// Restarts only from UNINITIALISED or an error state, so a call during a download or in READY
	/// does nothing. It does not reset the attempt counters, so repeated calls keep moving toward
	/// the second server and then the cache fallback.
	/// </summary>
	public static void Initialise()
	{
		if(m_Status == STATUS.UNINITIALISED ||
		   (m_Status >= STATUS.ERROR_FIRST && m_Status <= STATUS.ERROR_LAST))
		{
			m_fTimeLastInitialised = Time.realtimeSinceStartup;
			
			m_Status = STATUS.UNINITIALISED;
			m_bHasVersioningInfo = false;
			m_sError = null;
			m_iError = ERRORCODE.UNKNOWN;
			m_bHasVersioningInfoMELBEVIA = false;

			UpdateVersionInfo();
		}
	}
	/// <summary>
	/// Only requests the work, which starts on the next Update. A request that is already pending
	/// or running is left alone, so repeated calls do not restart it.
	/// </summary>
	public static void UpdateVersionInfo()
	{
		if(m_Status != STATUS.UPDATE_REQUESTED &&
		   m_Status != STATUS.UPDATING_VERSIONS)
		{
			m_Status = STATUS.UPDATE_REQUESTED;
			m_bHasVersioningInfo = false;
			m_bHasVersioningInfoMELBEVIA = false;
		}
	}
	/// <summary>
	/// Starts a version download unless one is running. The count before the increment picks the
	/// server: counts 0, 1 and 2 use the first server, so after three failures the fourth attempt
	/// goes to the second server.
	/// </summary>
	static void DoVersionInfoUpdate()
	{
		if(m_Status != STATUS.UPDATING_VERSIONS)
		{
			if(m_VersionDownloader != null)
				m_VersionDownloader.Dispose();
			
			if(m_iVersionAttemptCount < 3)
				m_VersionDownloader = new WWW(sWWWVersionInfoNVIDIA);
			else
				m_VersionDownloader = new WWW(sWWWVersionInfoMELBEVIA);
			PERSISTANTCONTROL.AndroidDebugLog("Attempting Connection To "+m_VersionDownloader.url);

			m_iVersionAttemptCount++;
			
			m_Status = STATUS.UPDATING_VERSIONS;
			m_bHasVersioningInfo = false;
		}
	}
	/// <summary>
	/// Signals failure only by setting m_Status to ERROR_VERSIONS and filling m_sError, so a caller
	/// must set m_Status to another value first and check it afterwards. The outputs start as empty
	/// arrays, and on a bad line the loop stops with the arrays only partly filled.
	/// </summary>
	static void ParseVersioningInfo(string versionString, out int[] VersionNumbers, out int[] VersionSizes, out string[] VersionFiles)
	{
		VersionNumbers = new int[0];
		VersionSizes = new int[0];
		VersionFiles = new string[0];
		
		string [] lines = versionString.Split('\n');
		// Splitting on newline gives one more element than there are newline-terminated lines, so
		// 11 entries that each end in a newline produce 12 elements; only indices up to 10 are
		// read.
		if(lines.Length == 12)
		{
			VersionNumbers = new int[lines.Length];
			VersionSizes = new int[lines.Length];
			VersionFiles = new string[lines.Length];
			
			for(GAMETYPE gt = GAMETYPE.GAME_KNIFETHROW; (int)gt <= 10; ++gt)
			{
				// Each line is version, file name, size; for example "4,bundle,1024" gives version
				// 4, file "bundle" and size 1024.
				string [] args = lines[(int)gt].Split(',');
				
				if(args.Length != 3)
				{
					m_Status = STATUS.ERROR_VERSIONS;
					m_bHasVersioningInfo = false;
					m_sError = "Failed parsing versioning, wrong number of args for "+gt.ToString()+"!\n"+versionString;
					m_iError = ERRORCODE.SERVERERROR;
					
					PERSISTANTCONTROL.AndroidDebugLog(m_sError);
					break;
				}
				
				if(int.TryParse(args[0], out VersionNumbers[(int)gt]))
				{
					VersionFiles[(int)gt] = args[1];
					
					if(!int.TryParse(args[2], out VersionSizes[(int)gt]))
					{
						m_Status = STATUS.ERROR_VERSIONS;
						m_bHasVersioningInfo = false;
						m_sError = "Error parsing VersionInfo, could not get size for "+gt.ToString()+". Server response:-\n"+versionString;
						m_iError = ERRORCODE.SERVERERROR;
						
						PERSISTANTCONTROL.AndroidDebugLog(m_sError);
						break;
					}
				}
				else
				{
					m_Status = STATUS.ERROR_VERSIONS;
					m_bHasVersioningInfo = false;
					m_sError = "Error parsing VersionInfo, could not get version for "+gt.ToString()+". Server response:-\n"+versionString;
					m_iError = ERRORCODE.SERVERERROR;
					
					PERSISTANTCONTROL.AndroidDebugLog(m_sError);
					break;
				}
			}
		}
		else
		{
			m_Status = STATUS.ERROR_VERSIONS;
			m_bHasVersioningInfo = false;
			m_sError = "Failed parsing VersionInfo! Wrong number of lines ("+lines.Length+" != "+11+")\n"+versionString;
			m_iError = ERRORCODE.SERVERERROR;
			
			PERSISTANTCONTROL.AndroidDebugLog(m_sError);
		}
	}
	/// <summary>
	/// Caches freshly downloaded levelling data, then hands the bytes to PERSISTANTCONTROL whether
	/// they came from the server or the cache.
	/// </summary>
	static void ProcessLevellingInfo(byte[] data)
	{
		if(!m_LevellingDownloaderUsedCache)
		{
			try
			{
				// Both old files are removed first and the version file is written only after the
				// data. Without a version file, DoLevellingInfoUpdate treats the cache as version
				// -1 and downloads again.
				if(File.Exists(sCacheLevellingInfo))
					File.Delete(sCacheLevellingInfo);
				if(File.Exists(sLevellingInfoVersion))
					File.Delete(sLevellingInfoVersion);
				
				FileStream fs = File.OpenWrite(sCacheLevellingInfo);
				if(fs != null)
				{
					BinaryWriter bs = new BinaryWriter(fs);
					if(bs != null)
					{
						bs.Write(data);
						bs.Close();
						
						StreamWriter verStream = File.CreateText(sLevellingInfoVersion);
						if(verStream != null)
						{
							// Stores the levelling version from the current version list;
							// DoLevellingInfoUpdate later compares it with the server's version.
							verStream.Write(m_VersionNumbers[10].ToString());
							verStream.Close();
							verStream = null;
							
							PERSISTANTCONTROL.AndroidDebugLog("Saved Levelling Version Cache");
						}
					}
					else
					{
						fs.Close();
						fs = null;
					}
				}
			}
			catch(System.Exception e)
			{
				// Any failure removes both files, so the next check finds no cache rather than
				// half of one.
				PERSISTANTCONTROL.AndroidDebugLog("Couldnt Save Cached Levelling version\n"+e.GetType().ToString()+": "+e.Message);
				
				try{
				if(File.Exists(sCacheLevellingInfo))
					File.Delete(sCacheLevellingInfo);
				if(File.Exists(sLevellingInfoVersion))
					File.Delete(sLevellingInfoVersion);
				}
				catch(System.Exception e2)
				{
					PERSISTANTCONTROL.AndroidDebugLog("Couldnt delete Cached Levelling files\n"+e2.GetType().ToString()+": "+e2.Message);
				}
			}
		}
		
		PERSISTANTCONTROL.ProcessLevellingDataMemory(data);
	}
	/// <summary>
	/// Starts a URL list download unless one is running; the count it increments limits the retries
	/// in ERROR_URLS.
	/// </summary>
	static void DoAssetUrlInfoUpdate()
	{
		if(m_Status != STATUS.UPDATING_URLS)
		{
			m_iUrlAttemptCount++;
			
			if(m_AssetUrlDownloader != null)
				m_AssetUrlDownloader.Dispose();

            m_AssetUrlDownloader = new WWW(sWWWAssetUrlInfo);

			m_Status = STATUS.UPDATING_URLS;
			m_bHasAssetUrlInfo = false;
		}
	}
	/// <summary>
	/// Needs parsed version info, because the file name, version and expected size all come from
	/// index 10 of the version arrays; without that info the call does nothing.
	/// </summary>
	static void DoLevellingInfoUpdate()
	{
		if(m_Status != STATUS.UPDATING_LEVELLING &&
		   m_bHasVersioningInfo)
		{
			m_Status = STATUS.UPDATING_LEVELLING;
			m_bHasLevellingInfo = false;
			
			m_iLevellingAttemptCount++;
			
			if(m_LevellingDownloader != null)
				m_LevellingDownloader.Dispose();
			
			// -1 means there is no usable cache: the data or version file is missing, the text
			// does not parse, or an exception was thrown.
			int cachedVersion = -1;
			try
			{
				if(File.Exists(sCacheLevellingInfo))
				{
					if(File.Exists(sLevellingInfoVersion))
					{
						StreamReader verStream = File.OpenText(sLevellingInfoVersion);
						
						if(verStream != null)
						{
							string verNum = verStream.ReadToEnd();
							if(int.TryParse(verNum, out cachedVersion))
							{}
							else
							{
								PERSISTANTCONTROL.AndroidDebugLog("Fail parse levelling version");
								cachedVersion = -1;
							}
							
							verStream.Close();
							verStream = null;
						}
						else
						{
							PERSISTANTCONTROL.AndroidDebugLog("Levelling Version File Stream Null");
							cachedVersion = -1;
						}
					}
				}
			}
			catch(System.Exception e)
			{
				PERSISTANTCONTROL.AndroidDebugLog("Couldnt check Cached Levelling version\n"+e.GetType().ToString()+": "+e.Message);
				cachedVersion = -1;
			}
			
			// The server copy is fetched only when its version is newer. For example, server 7
			// against cached 5 downloads, while 5 against 5 reads the cache; with no cache (-1),
			// any non-negative server version downloads.
			if(m_VersionNumbers[10] > cachedVersion)
			{
				m_LevellingDownloaderUsedCache = false;
				
				m_LevellingDownloader = new WWW(ASSETLOADER.urlroot + m_VersionFiles[10]);
			}
			else
			{
				m_LevellingDownloaderUsedCache = true;

                // The cache is read through WWW as a file URL, so both sources finish through the
                // same polling code in Update.
                m_LevellingDownloader = new WWW("file:///" + sCacheLevellingInfo);
			}
			
			PERSISTANTCONTROL.AndroidDebugLog("Getting levelling data from "+m_LevellingDownloader.url);
		}
	}
	
	/// <summary>
	/// Advances at most one step per call. Each stage ends either in READY, which starts the next
	/// missing stage, or in its ERROR status, which schedules a retry.
	/// </summary>
	public static void Update()
	{
		switch(m_Status)
		{
		case STATUS.UNINITIALISED:
			return;

		case STATUS.UPDATE_REQUESTED:
			
			DoVersionInfoUpdate();
			break;

		case STATUS.UPDATING_VERSIONS:
			if(m_VersionDownloader != null)
			{
				// The error is checked before isDone, so a failed request never reaches parsing.
				if(m_VersionDownloader.error != null)
				{
					m_Status = STATUS.ERROR_VERSIONS;
					m_sError = "VersionInfo error.. Details:-\n"+m_VersionDownloader.error;
					m_iError = ERRORCODE.HTTPERROR;
					m_bHasVersioningInfo = false;

                    PERSISTANTCONTROL.AndroidDebugLog(m_sError);
				}
				else if(m_VersionDownloader.isDone)
				{
					// A response that looks like an HTML page or a not-found message is treated as
					// a server error instead of being parsed.
					if(m_VersionDownloader.text.ToLower().Contains("doctype") ||
					   m_VersionDownloader.text.ToLower().Contains("not found"))
					{
						m_Status = STATUS.ERROR_VERSIONS;
                        m_sError = "VersionInfo not found.. Server result:-\n"+m_VersionDownloader.text;
						m_iError = ERRORCODE.SERVERERROR;
						m_bHasVersioningInfo = false;
						
						break;
					}
					
					ParseVersioningInfo(m_VersionDownloader.text, out m_VersionNumbers, out m_VersionSizes, out m_VersionFiles);

					// The raw text is cached before the server choice below, so even an interim
					// result from the first server becomes the fallback copy.
					if(m_Status != STATUS.ERROR_VERSIONS)
					{
						StreamWriter verStream = File.CreateText(sCacheVersionInfo);
						verStream.Write(m_VersionDownloader.text);
						verStream.Close();
						
						// READY is set before the comparison so that the DoVersionInfoUpdate calls
						// below pass their not-already-updating check and start a new download.
						m_Status = STATUS.READY;
						m_bHasVersioningInfo = true;
						
                        PERSISTANTCONTROL.AndroidDebugLog("Got version file from: "+m_VersionDownloader.url);

						// The second server is recognised by a host name inside the URL the text
						// came from.
						m_bHasVersioningInfoMELBEVIA = m_VersionDownloader.url.ToLower().Contains("www.welnerel.co.uk");

                        // Until a server is chosen, a result from the first server is only
                        // recorded; forcing the count to 3 sends the next download to the second
                        // server. The breaks skip the disposal below, because DoVersionInfoUpdate
                        // disposes the old downloader itself.
                        if (!m_bServerIsChosen)
                        {
                            if (!m_bHasVersioningInfoMELBEVIA)
                            {
                                m_NvidiaVersion = m_VersionNumbers[10];
                                PERSISTANTCONTROL.AndroidDebugLog2("Got NVIDIA version " + m_NvidiaVersion + " now trying melbevia");

                                m_iVersionAttemptCount = 3;
                                DoVersionInfoUpdate();
                                break;
                            }
                            else
                            {
                                PERSISTANTCONTROL.AndroidDebugLog2("Got MELBEVIA version " + m_VersionNumbers[10] + " now checking best");
                                // Ties go to the first server, which is then downloaded again so
                                // that the kept arrays describe it. For example, first 7 and
                                // second 7 reverts, while first 6 and second 7 stays; a
                                // first-server value of -1 loses to any non-negative version.
                                if (m_NvidiaVersion >= m_VersionNumbers[10])
                                {
                                    PERSISTANTCONTROL.AndroidDebugLog2("NVIDIA version better than MELBEVIA's, reverting to NVIDIA");

                                    m_bServerIsChosen = true;
                                    m_bHasVersioningInfoMELBEVIA = false;
                                    m_iVersionAttemptCount = 0;
                                    DoVersionInfoUpdate();
                                    break;
                                }
                                else
                                {
                                    if (m_NvidiaVersion != -1)
                                        PERSISTANTCONTROL.AndroidDebugLog2("MELBEVIA version better than NVIDIA's, staying with MELBEVIA");
                                    else
                                        PERSISTANTCONTROL.AndroidDebugLog2("NVIDIA did not respond, staying with MELBEVIA");
                                    m_bServerIsChosen = true;
                                }
                            }
                        }
                    }

					m_VersionDownloader.Dispose();
					m_VersionDownloader = null;
				}
			}
			break;

		case STATUS.UPDATING_URLS:
			if(m_AssetUrlDownloader != null)
			{
				if(m_AssetUrlDownloader.error != null)
				{
					m_Status = STATUS.ERROR_URLS;
					m_sError = "VideoUrls error.. Details:-\n"+m_AssetUrlDownloader.error;
                    m_sError += "\n" + m_AssetUrlDownloader.url;
					m_iError = ERRORCODE.HTTPERROR;
					m_bHasAssetUrlInfo = false;
					m_fTimeOfUrlFail = Time.realtimeSinceStartup;
                    PERSISTANTCONTROL.AndroidDebugLog(m_sError);
				}
				else if(m_AssetUrlDownloader.isDone)
				{
					if(m_AssetUrlDownloader.text.ToLower().Contains("doctype") ||
					   m_AssetUrlDownloader.text.ToLower().Contains("not found"))
					{
						m_Status = STATUS.ERROR_URLS;
                        m_sError = "VideoUrls not found.. Server result:-\n"+m_AssetUrlDownloader.text;
                        m_sError += "\n" + m_AssetUrlDownloader.url;
						m_iError = ERRORCODE.SERVERERROR;
						m_bHasAssetUrlInfo = false;
						m_fTimeOfUrlFail = Time.realtimeSinceStartup;
						
						PERSISTANTCONTROL.AndroidDebugLog(m_sError);
						break;
					}
					
					// NUM_VIDEOS is 3, so four elements are expected, for example three URLs that
					// each end in a newline; the last element is not copied.
					string [] lines = m_AssetUrlDownloader.text.Split('\n');
					if(lines.Length != (int)ASSETURLS.NUM_VIDEOS+1)
					{
						m_Status = STATUS.ERROR_URLS;
                        m_sError = "Error parsing VideoUrls ("+lines.Length+" != "+((int)ASSETURLS.NUM_VIDEOS+1)+"). Server response:-\n"+m_AssetUrlDownloader.text;
						m_iError = ERRORCODE.SERVERERROR;
						m_bHasAssetUrlInfo = false;
						m_fTimeOfUrlFail = Time.realtimeSinceStartup;
						
						PERSISTANTCONTROL.AndroidDebugLog(m_sError);
						break;
					}
					
					if(m_AssetUrls == null ||
					   m_AssetUrls.Length != lines.Length)
					{
						m_AssetUrls = new string[lines.Length];
					}
					
					for(int iVid = 0; iVid < (int)ASSETURLS.NUM_VIDEOS; ++iVid)
						m_AssetUrls[iVid] = lines[iVid];
					
					m_bHasAssetUrlInfo = true;

					m_Status = STATUS.READY;

                    PERSISTANTCONTROL.AndroidDebugLog("Aquired Video URLS from " + m_AssetUrlDownloader.url);
					
                    // The server label is taken from a substring of the requested URL and only
                    // affects the log text.
                    PERSISTANTCONTROL.AndroidDebugLog2("Aquired Video URLS from " + (m_AssetUrlDownloader.url.ToLower().Contains("melbevia") ? "MELBEVIA" : "NVIDIA"));

					m_AssetUrlDownloader.Dispose();
					m_AssetUrlDownloader = null;
				}
			}
			break;

		case STATUS.UPDATING_LEVELLING:
			if(m_LevellingDownloader != null)
			{
				if(m_LevellingDownloader.error != null)
				{
					m_Status = STATUS.ERROR_LEVELLING;
					m_sError = "Levelling error.. Details:-\n"+m_LevellingDownloader.error;
                    m_sError += "\n" + m_LevellingDownloader.url;
					m_iError = ERRORCODE.HTTPERROR;
					m_bHasLevellingInfo = false;
					m_fTimeOfLevellingFail = Time.realtimeSinceStartup;

					PERSISTANTCONTROL.AndroidDebugLog(m_sError);
				}
				else if(m_LevellingDownloader.isDone)
				{
					// The size at index 10 of the version list checks both server and cached data,
					// so a cached file of a different size also counts as an error.
					if(m_LevellingDownloader.bytes.Length != m_VersionSizes[10])
					{
						// Only short responses are searched for an error page; a longer response
						// of the wrong size is reported as a FILEERROR.
						if(m_LevellingDownloader.bytes.Length < 2048)
						{
							if(m_LevellingDownloader.text.ToLower().Contains("doctype") ||
							   m_LevellingDownloader.text.ToLower().Contains("not found"))
							{
								m_Status = STATUS.ERROR_LEVELLING;
	                            m_sError = "Levelling file not found.. Server result:-\n"+m_LevellingDownloader.text;
                                m_sError += "\n" + m_LevellingDownloader.url;
								m_iError = ERRORCODE.SERVERERROR;
								m_bHasLevellingInfo = false;
								m_fTimeOfLevellingFail = Time.realtimeSinceStartup;

								PERSISTANTCONTROL.AndroidDebugLog(m_sError);
								break;
							}
						}
						
						m_Status = STATUS.ERROR_LEVELLING;
						m_sError = "Levelling error.. Incorrect size ("+m_LevellingDownloader.bytes.Length+" != "+m_VersionSizes[10]+")";
						m_sError += "\n" + m_LevellingDownloader.text;
                        m_sError += "\n" + m_LevellingDownloader.url;
						m_iError = ERRORCODE.FILEERROR;
						m_bHasLevellingInfo = false;
						m_fTimeOfLevellingFail = Time.realtimeSinceStartup;

						PERSISTANTCONTROL.AndroidDebugLog(m_sError);
						break;
					}
					
					// READY is set before processing, so the next Update moves on to the URL
					// stage.
					m_bHasLevellingInfo = true;
					m_Status = STATUS.READY;

					ProcessLevellingInfo(m_LevellingDownloader.bytes);
					
                    PERSISTANTCONTROL.AndroidDebugLog("Aquired levelling data from " + m_LevellingDownloader.url);
					
                    PERSISTANTCONTROL.AndroidDebugLog2("Aquired levelling data from " + (m_LevellingDownloader.url.ToLower().Contains("http")? (m_LevellingDownloader.url.ToLower().Contains("melbevia") ? "MELBEVIA" : "NVIDIA") : "Cache"));
					
					m_LevellingDownloader.Dispose();
					m_LevellingDownloader = null;
				}
			}
			break;

		// Clears the version and URL counters but not the levelling one. Levelling is started
		// before URLs, and when both are present this case does nothing.
		case STATUS.READY:
				m_iVersionAttemptCount = 0;
				m_iUrlAttemptCount = 0;
				if(!m_bHasLevellingInfo)
					DoLevellingInfoUpdate();
				else if(!m_bHasAssetUrlInfo)
					DoAssetUrlInfoUpdate();
			break;

		case STATUS.ERROR_VERSIONS:
			m_bHasVersioningInfo = false;
			// A FILEERROR here comes only from the cache fallback. After 10 seconds the count is
			// reset, so a full round of network attempts starts again from the first server. Other
			// errors retry 2 seconds after the last Initialise, and each retry refreshes that
			// stamp.
			if(m_iError == ERRORCODE.FILEERROR)
			{
				if(Time.realtimeSinceStartup - m_fTimeLastInitialised >= 10.0f)
				{
					m_iVersionAttemptCount = 0;
					RetryOrLoadFromVersionsCache();
				}
			}
			else
			{
				if(Time.realtimeSinceStartup - m_fTimeLastInitialised >= 2.0f)
					RetryOrLoadFromVersionsCache();
            }
			break;

		case STATUS.ERROR_URLS:
			m_bHasAssetUrlInfo = false;
			// Allows up to five attempts 5 seconds apart, then waits 10 seconds and returns to
			// READY. READY resets this counter and, with no URL info, starts a new round.
			if(m_iUrlAttemptCount < 5)
			{
				if(Time.realtimeSinceStartup - m_fTimeOfUrlFail >= 5.0f)
					DoAssetUrlInfoUpdate();
			}
			else
			{
				if(Time.realtimeSinceStartup - m_fTimeOfUrlFail >= 10.0f)
					m_Status = STATUS.READY;
			}
			break;
		
		case STATUS.ERROR_LEVELLING:
			m_bHasLevellingInfo = false;
			// Uses the same scheme, but READY does not reset this count, so after five attempts
			// each further attempt happens only after the 10 second wait.
			if(m_iLevellingAttemptCount < 5)
			{
				if(Time.realtimeSinceStartup - m_fTimeOfLevellingFail >= 5.0f)
					DoLevellingInfoUpdate();
			}
			else
			{
				if(Time.realtimeSinceStartup - m_fTimeOfLevellingFail >= 10.0f)
					m_Status = STATUS.READY;
			}
			break;
		}
	}

	/// <summary>
	/// Acts only in ERROR_VERSIONS. Below six attempts it simply restarts through Initialise;
	/// counts 0 to 2 use the first server and 3 to 5 the second.
	/// </summary>
	public static void RetryOrLoadFromVersionsCache()
	{
		if(m_Status == STATUS.ERROR_VERSIONS)
		{
			if(m_iVersionAttemptCount < 6)
			{
				Initialise();
			}
			else
			{
                // After six failures, a remembered first-server version shows that the first
                // server did answer once, so it is chosen and retried from count 0.
                if (m_NvidiaVersion != -1)
                {
                    PERSISTANTCONTROL.AndroidDebugLog("MELBEVIA did not respond, reverting to NVIDIA");

                    m_bServerIsChosen = true;
                    m_bHasVersioningInfoMELBEVIA = false;
                    m_iVersionAttemptCount = 0;
                    Initialise();
                }
                else
                {
                    try
                    {
                        StreamReader verStream = File.OpenText(sCacheVersionInfo);
                        if (verStream != null)
                        {
                            string verString = verStream.ReadToEnd();
                            verStream.Close();

                            // The status is moved away from ERROR_VERSIONS first, because
                            // ParseVersioningInfo signals failure only by writing ERROR_VERSIONS.
                            m_Status = STATUS.UPDATING_VERSIONS;
                            ParseVersioningInfo(verString, out m_VersionNumbers, out m_VersionSizes, out m_VersionFiles);

                            if (m_Status != STATUS.ERROR_VERSIONS)
                            {
                                m_Status = STATUS.READY;
                                m_bHasVersioningInfo = true;
                                PERSISTANTCONTROL.AndroidDebugLog("Using the cached versioning file!");
                            }
                            else
                            {
                                m_Status = STATUS.ERROR_VERSIONS;
                                m_bHasVersioningInfo = false;
                                m_sError = "Failed Parsing Cached VersionInfo";
                                m_iError = ERRORCODE.FILEERROR;

                                PERSISTANTCONTROL.AndroidDebugLog(m_sError);
                            }
                        }
                        else
                        {
                            m_Status = STATUS.ERROR_VERSIONS;
                            m_bHasVersioningInfo = false;
                            m_sError = "Failed Loading Cached VersionInfo";
                            m_iError = ERRORCODE.FILEERROR;

                            PERSISTANTCONTROL.AndroidDebugLog(m_sError);
                        }
                    }
                    catch (System.Exception e)
                    {
                        m_Status = STATUS.ERROR_VERSIONS;
                        m_bHasVersioningInfo = false;
                        m_sError = "Failed Loading Cached VersionInfo\n" + e.GetType().ToString() + ": " + e.Message;
                        m_iError = ERRORCODE.FILEERROR;

                        PERSISTANTCONTROL.AndroidDebugLog(m_sError);
                    }

                    // After a failed cache load the status is a FILEERROR, so the ERROR_VERSIONS
                    // case waits 10 seconds and resets this count before the next retry goes back
                    // to the network.
                    m_iVersionAttemptCount++;
                }
			}
		}
	}
	
	public static STATUS GetStatus()
	{
		return m_Status;
	}

	public static bool HasVersionInfo()
	{
		return m_bHasVersioningInfo;
	}
	public static bool HasVersionInfoMELBEVIA()
	{
		return m_bHasVersioningInfoMELBEVIA;
	}
	/// <summary>
	/// Each getter returns -1 or null until version info is present, and uses the GAMETYPE value
	/// directly as an array index.
	/// </summary>
	public static int GetVersion(GAMETYPE gt)
	{
		if(HasVersionInfo())
			return m_VersionNumbers[(int)gt];
			
		return -1;
	}
	public static int GetSize(GAMETYPE gt)
	{
		if(HasVersionInfo())
			return m_VersionSizes[(int)gt];
			
		return -1;
	}
	public static string GetBundleName(GAMETYPE gt)
	{
		if(HasVersionInfo())
			return m_VersionFiles[(int)gt];
			
		return null;
	}

	public static bool HasAssetUrlInfo()
	{
		return m_bHasAssetUrlInfo;
	}
	/// <summary>
	/// Returns an empty string when the list has not arrived or when the index is past the end of
	/// the stored array.
	/// </summary>
	public static string GetAssetUrl(ASSETURLS iVid)
	{
		if(HasAssetUrlInfo() &&
		   m_AssetUrls.Length > (int)iVid)
		   return m_AssetUrls[(int)iVid];
		   
		return string.Empty;
	}
}
