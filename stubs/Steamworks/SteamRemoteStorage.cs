// Stand-in for the Steamworks platform service's remote storage: named files kept in a folder (the host passes
// one beside its PlayerPrefs file, so the files survive a restart), and publishing one of them to the workshop
// (a file the storage does not hold is not published; the items published are kept for this run).
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        internal static string folder = Path.Combine(AppContext.BaseDirectory, "RemoteStorage");
        internal static readonly List<string> published = new List<string>();   // "id file "title"" per item

        static string PathOf(string pchFile) => Path.Combine(folder, pchFile);

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(PathOf(pchFile), pvData.AsSpan(0, cubData).ToArray());
            return true;
        }

        /// Copies up to cubDataToRead bytes of the file into pvData; returns the count copied (0 if no such file).
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile))
                return 0;
            byte[] data = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(cubDataToRead, data.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile) => File.Exists(PathOf(pchFile));

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile))
                return false;
            File.Delete(PathOf(pchFile));
            return true;
        }

        public static int GetFileSize(string pchFile) => FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;

        public static SteamAPICall_t PublishWorkshopFile(string pchFile, string pchPreviewFile, AppId_t nConsumerAppId,
            string pchTitle, string pchDescription, ERemoteStoragePublishedFileVisibility eVisibility, string[] pTags,
            EWorkshopFileType eWorkshopFileType)
        {
            var result = new RemoteStoragePublishFileResult_t { m_eResult = EResult.k_EResultFileNotFound };
            if (FileExists(pchFile))
            {
                result.m_eResult = EResult.k_EResultOK;
                result.m_nPublishedFileId = new PublishedFileId_t((ulong)published.Count + 1);
                published.Add(result.m_nPublishedFileId.m_PublishedFileId + " " + pchFile + " \"" + pchTitle + "\"");
            }
            return SteamAPI.Finish(result);
        }
    }
}
