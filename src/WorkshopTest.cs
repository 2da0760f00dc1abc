/*
 * Publishes message.dat to the Steam Workshop as a public item as soon as the component starts,
 * using a fixed title, description and three tags. It records the published file id when Steam
 * reports success. Start must create the CallResult before Save hands it the call handle. The
 * handler fires only when SteamAPI.RunCallbacks runs, as SteamManager does each frame.
 */
using UnityEngine;
using Steamworks;



public class WorkshopTest : MonoBehaviour {

	private CallResult<RemoteStoragePublishFileResult_t> RemoteStoragePublishFileResult;

	private PublishedFileId_t m_PublishedFileId;
	private string MESSAGE_FILE_NAME = "message.dat";
	// Use this for initialization
	void Start () {
		RemoteStoragePublishFileResult = CallResult<RemoteStoragePublishFileResult_t>.Create(OnRemoteStoragePublishFileResult);
	
		Save();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Save()
	{
		string[] tags = new string[3];
		tags[0] = "Test1";
		tags[1] = "Test2";
		tags[2] = "Test3";

		SteamAPICall_t handle = SteamRemoteStorage.PublishWorkshopFile(
			MESSAGE_FILE_NAME,
			null,
			SteamUtils.GetAppID(),
			"Title!",
			"Description!",
			ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic,
			tags,
			EWorkshopFileType.k_EWorkshopFileTypeFirst);

		RemoteStoragePublishFileResult.Set(handle);

	}

	void Load()
	{

	}

	private void OnRemoteStoragePublishFileResult(RemoteStoragePublishFileResult_t pCallback, bool bIOFailure)
	{
		// On any other result, m_PublishedFileId keeps its previous value and only the result code
		// is logged.
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			m_PublishedFileId = pCallback.m_nPublishedFileId;
		}
		else
		{
			Debug.Log("eResult: " + pCallback.m_eResult);
		}
	}
}
