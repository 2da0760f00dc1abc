// Stand-in for the Steamworks platform service's value types: plain ids, enums and the publish result.
namespace Steamworks
{
    /// <summary>
    /// Only two of Steamworks' result codes are defined here; the real enum has many more.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFileNotFound = 9,
    }

    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeFirst = 0,
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct RemoteStoragePublishFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }
}
