// Stand-in for the Steamworks platform service's remote storage: named files kept in memory, and publishing one
// of them to the workshop (a file the storage does not hold is not published).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        static ulong lastPublished;

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            files[pchFile] = pvData.AsSpan(0, cubData).ToArray();
            return true;
        }

        /// Copies up to cubDataToRead bytes of the file into pvData; returns the count copied (0 if no such file).
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!files.TryGetValue(pchFile, out byte[] data))
                return 0;
            int count = Math.Min(cubDataToRead, data.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile) => files.ContainsKey(pchFile);
        public static bool FileDelete(string pchFile) => files.Remove(pchFile);
        public static int GetFileSize(string pchFile) => files.TryGetValue(pchFile, out byte[] data) ? data.Length : 0;

        public static SteamAPICall_t PublishWorkshopFile(string pchFile, string pchPreviewFile, AppId_t nConsumerAppId,
            string pchTitle, string pchDescription, ERemoteStoragePublishedFileVisibility eVisibility, string[] pTags,
            EWorkshopFileType eWorkshopFileType)
        {
            var result = new RemoteStoragePublishFileResult_t { m_eResult = EResult.k_EResultFileNotFound };
            if (FileExists(pchFile))
            {
                result.m_eResult = EResult.k_EResultOK;
                result.m_nPublishedFileId = new PublishedFileId_t(++lastPublished);
            }
            return SteamAPI.Finish(result);
        }
    }
}
