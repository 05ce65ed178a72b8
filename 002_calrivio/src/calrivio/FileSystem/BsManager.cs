/*
 * Wraps BinaryPatchUtility to create and apply binary diffs between files. BsDiff reads both files
 * fully into memory and writes a patch file. BsPatch and the two AsynBsPatch coroutines read the
 * old file and create or overwrite the new one, taking the patch either from a file or from a
 * MemoryStream. GetMessage exposes the utility's message text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace calrivio.FileSystem
{
    public class BsManager
    {
        public static void BsDiff(string szOldFile, string szNewFile, string szPatchFile)
        {
            using (FileStream fsPatch = new FileStream(szPatchFile, FileMode.Create))
            {
                BinaryPatchUtility.Create(File.ReadAllBytes(szOldFile), File.ReadAllBytes(szNewFile), fsPatch);
            }
        }

        public static void BsPatch(string szOldFile, string szNewFile, string szPatchFile)
        {
            using (FileStream fsOldFile = new FileStream(szOldFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream fsNewFile = new FileStream(szNewFile, FileMode.Create))
            {
                // The patch is passed as a delegate that opens a fresh read-only stream each time
                // it is called.
                BinaryPatchUtility.Apply(fsOldFile, () => { return new FileStream(szPatchFile, FileMode.Open, FileAccess.Read, FileShare.Read); }, fsNewFile);
            }
        }

        public static IEnumerator AsynBsPatch(string szOldFile, string szNewFile, string szPatchFile)
        {
            using (FileStream fsOldFile = new FileStream(szOldFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream fsNewFile = new FileStream(szNewFile, FileMode.Create))
            {
                // The yield sits inside the using blocks, so both files stay open until the
                // wrapped enumerator finishes and the coroutine resumes.
                yield return new WaitForIEnumerator(BinaryPatchUtility.AsynApply(fsOldFile, () => { return new FileStream(szPatchFile, FileMode.Open, FileAccess.Read, FileShare.Read); }, fsNewFile));
            }
        }

        public static IEnumerator AsynBsPatch(string szOldFile, string szNewFile, MemoryStream PatchFile)
        {
            using (FileStream fsOldFile = new FileStream(szOldFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream fsNewFile = new FileStream(szNewFile, FileMode.Create))
            {
                // Each call wraps the same array that PatchFile.GetBuffer returns.
                yield return new WaitForIEnumerator(BinaryPatchUtility.AsynApply(fsOldFile, () => { return new MemoryStream(PatchFile.GetBuffer()); }, fsNewFile));
            }
        }

        public static String GetMessage()
        {
            return BinaryPatchUtility.m_szMessage;
        }

    }

}
