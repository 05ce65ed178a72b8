/*
 * Declares the operations on a package of named streams and directories. A package can be created,
 * or opened from a file or a byte array. Entries can be added, found, renamed, removed and
 * extracted, and the package's crypt and compress masks can be adjusted. The extraction methods
 * return IEnumerator, so the caller advances them step by step rather than getting the whole
 * result from one call. Imports from another package take a PKGPROC callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
namespace calrivio
{
    namespace Common
    {
        public interface IPkgOperation
        {
            bool CreatePackage(String filename);
            /// <summary>
            /// This overload defaults both masks to the EMPTY members, whose value is 0.
            /// </summary>
            bool CreatePackage(String dir, String filename, EMCryptType cryptMask = EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType compressMask = EMCompressType.COMP_TYPE_EMPTY);
            bool OpenPackage(String filename);
            IEnumerator ExtractPackage(String path = "");
            bool ClosePackage();

            /// <summary>
            /// A stream can be added from an in-memory buffer with an explicit size, or from a file
            /// path; existReplace and refresh both default to true.
            /// </summary>
            bool AddStream(String name, System.IO.MemoryStream buffer, UInt32 size, bool existReplace = true, bool refresh = true);
            bool AddStream(String name, String path, bool existReplace = true, bool refresh = true);
            int FindStream(String name);
            PkgBlock GetStreamInfo(String name);
            CStream OpenStream(String name);
            IEnumerator ExtractStream(CStream stream, String name, String filename = "", UInt32 cryptMask = 0, UInt32 compressMask = 0);
            IEnumerator ExtractStreamToDir(CStream stream, String name, String dir = "", UInt32 cryptMask = 0, UInt32 compressMask = 0);
            bool RenameStream(String name, String newName);
            bool RemoveStream(String name);

            bool AddDir(ref CPath absolutePath, ref CPath relativePath, bool existReplace = true);
            bool AddMpk(String sourceFilename, bool replaceExist, PKGPROC proc);
            IEnumerator ExtractDir(CStream stream, String dir, String saveDir = "", UInt32 cryptMask = 0, UInt32 compressMask = 0);
            bool RenameDir(String dir, String newDir);
            bool RemoveDir(String relativeDir);

            List<String> GetFileList();

            /// <summary>
            /// The masks here are raw UInt32 values, so EMCryptType and EMCompressType members must
            /// be cast when they are passed in.
            /// </summary>
            UInt32 AddCryptMask(UInt32 cryptMask);
            UInt32 RemoveCryptMask(UInt32 cryptMask);
            UInt32 GetCryptMask();
            UInt32 SetCryptMask(UInt32 cryptMask);
            UInt32 AddCompressMask(UInt32 compressMask);
            UInt32 RemoveCompressMask(UInt32 compressMask);
            UInt32 GetCompressMask();
            UInt32 SetCompressMask(UInt32 compressMask);

            void SetOptimization(bool optimization);
            void Release();

            bool OpenPackage(Byte[] data, UInt32 len);
            bool AddMemoryMpk(Byte[] data, UInt32 len, bool replaceExist, PKGPROC proc);
            bool FlushPackage();
            float CalcSegmentRatio();
            bool IsOptimization();
            void SetRatioWaterLine(float ratioWaterLine);
            float GetRatioWaterLine();
            bool GetRet();
        }
    }
}
