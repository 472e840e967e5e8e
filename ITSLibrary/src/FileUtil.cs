/*
 * File helpers for the library. They read whole files as bytes or text, join the entries of a zip
 * archive into one output file, and add one file to a zip stream the caller owns. They also move a
 * file into a folder for its year and month under a name that is not yet taken. Four of the
 * helpers catch exceptions, log them through Logger.DisplayError and return null or false instead
 * of throwing. StreamFile and VerifyAndGetFileContents let exceptions escape.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace ITSLibrary
{
    public class FileUtil
    {
        /// <summary>
        /// Sizes the array from the stream length and asks for all of it with one Read call.
        /// </summary>
        private static byte[] StreamFile(string filename)
        {
            FileStream oFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            byte[] bytes = new byte[oFileStream.Length];
            oFileStream.Read(bytes, 0, System.Convert.ToInt32(oFileStream.Length));
            oFileStream.Close();
            return bytes;
        }

        /// <summary>
        /// Returns the file's bytes, or null when opening or reading fails. The error is logged,
        /// not thrown.
        /// </summary>
        public static byte[] readByteArrayFromFile(string fileName)
        {
            byte[] buff = null;
            try
            {

                using (BinaryReader br = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
                {
                    long numBytes = new FileInfo(fileName).Length;
                    buff = br.ReadBytes((int)numBytes);
                }

            }
            catch (Exception ex)
            {
                Logger.DisplayError(ex);
            }
            return buff;
        }
        /// <summary>
        /// Writes every entry with a file name, in archive order and back to back, into the single
        /// file strSaveTo. Directory entries give an empty name from Path.GetFileName and are
        /// skipped. Errors are logged, not thrown.
        /// </summary>
        public static void UnZipFile(string strFileName, string strSaveTo)
        {
            try
            {
                Logger.ToDebug("UnZipFile :strFileName = " + strFileName);
                ZipInputStream s = new ZipInputStream(File.OpenRead(strFileName));
                ZipEntry theEntry;
                // The output is created, or emptied, before the loop, so strSaveTo exists even
                // when the archive holds no entries.
                FileStream streamWriter = File.Create(strSaveTo);
                while ((theEntry = s.GetNextEntry()) != null)
                {

                    string fileName = Path.GetFileName(theEntry.Name);

                    Logger.ToDebug("UnZipFile : " + fileName);
                    if (fileName != String.Empty)
                    {
                        int size = 2048;
                        // An archive written as a stream leaves the size unknown (-1) until the
                        // entry is read, so it is read in chunks of that many bytes.
                        byte[] data = new byte[theEntry.Size < 0 ? size : theEntry.Size];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                // The check applies to each chunk, not to each entry. A 2048-byte
                                // chunk whose last byte is 26 writes 2047 bytes.
                                if (data[size - 1] == 26)
                                    size--;
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Flush();
                        streamWriter.Close();
                        // Closing and reopening in Append mode after each entry makes the next
                        // entry's bytes follow the previous entry's bytes.
                        streamWriter = File.Open(strSaveTo, FileMode.Append);
                    }
                }
                s.Close();
                streamWriter.Flush();
                streamWriter.Close();
            }


            catch (Exception ex)
            {
                Logger.DisplayError(ex);
            }
        }

        /// <summary>
        /// Adds one file as a single entry. The caller owns the ZipOutputStream and must finish and
        /// close it. The Crc32 is reset on each call, so one instance can be reused across files.
        /// Returns false and logs on any error.
        /// </summary>
        public static bool ZipAFile(string strFile, Crc32 crc, ZipOutputStream s)
        {
            try
            {
                Logger.ToDebug("ZipAFile : strFile = " + strFile);
                FileStream fs = File.OpenRead(strFile);
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                string entryName = string.Empty;
                // The entry name is the text after the last backslash, or after the last slash
                // when there is no backslash. For "C:\data\claim.txt" the index is 7, so the name
                // is "claim.txt". A separator at position 0 is not cut off, and the whole string
                // is used as the name.
                int index = strFile.LastIndexOf('\\');
                if (index < 0)
                    index = strFile.LastIndexOf('/');
                if (index > 0)
                {
                    entryName = strFile.Substring(index + 1, strFile.Length - (index + 1));
                }
                else
                {
                    entryName = strFile;
                }
                ZipEntry entry = new ZipEntry(entryName);
                entry.DateTime = DateTime.Now;
                entry.Size = fs.Length;
                fs.Close();
                // The CRC covers the whole buffer and is set on the entry before PutNextEntry
                // writes the entry header.
                crc.Reset();
                crc.Update(buffer);
                entry.Crc = crc.Value;
                s.PutNextEntry(entry);
                s.Write(buffer, 0, buffer.Length);
                return true;
            }
            catch (Exception ex)
            {
                Logger.DisplayError(ex);
                return false;

            }
        }
        /// <summary>
        /// The checks only log, and the read runs anyway. A null, empty or missing path therefore
        /// still reaches File.ReadAllText, which throws, after DisplayError has logged and tried to
        /// open the log.
        /// </summary>
        public static string VerifyAndGetFileContents(string filePath, string fileName)
        {
            if(filePath == null || filePath == string.Empty)
                Logger.DisplayError(fileName + " is null or empty: " + filePath);

            if (!File.Exists(filePath))
                Logger.DisplayError("Could not find the " + fileName + ": " + filePath);

            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// Moves the source into targetFolderPath/&lt;year-month&gt; and names it "&lt;yyyyMMdd&gt;
        /// [NNN] - &lt;targetFile&gt;". NNN counts up from 000 until the name is unused. If [000]
        /// and [001] already exist that day, the file gets [002]. Returns false when the source is
        /// missing or the move fails.
        /// </summary>
        public static bool HandleArchiveFile(String sourceFilePath, String targetFolderPath, String targetFile)
        {
            bool success = false;
            try
            {
                // Check if the source file exists
                if (!File.Exists(sourceFilePath))
                {
                    Logger.DisplayError("File not found trying to archive file : " + sourceFilePath);
                    return success;
                }

                // Determine the target file
                if (targetFile == String.Empty || targetFile == null)
                {
                    targetFile = Path.GetFileName(sourceFilePath);
                }

                // Get the current year and month
                string yearMonth = DateTime.Now.ToString("yyyy-MM");
                // D3 pads the counter to three digits, so 7 becomes "007". Past 999 the counter
                // simply grows to four digits.
                string yearMonthDay = DateTime.Now.ToString("yyyyMMdd");
                var intFormat = "D3";

                // Create the combined path with the year and month folder
                targetFolderPath = $"{targetFolderPath}/{yearMonth}";

                // Create the directory if it doesn't exist
                Directory.CreateDirectory(targetFolderPath);

                // Initialize starting number
                int index = 0;
                // Build the initial archive path
                string archiveFilePath = $"{targetFolderPath}/{yearMonthDay} [{index.ToString(intFormat)}] - {targetFile}";

                // Increment the index until we find a unique file name
                while (File.Exists(archiveFilePath)) // D3 means three digits
                {
                    index++;
                    archiveFilePath = $"{targetFolderPath}/{yearMonthDay} [{index.ToString(intFormat)}] - {targetFile}";
                }
                
                // Move the file to the target folder
                File.Move(sourceFilePath, archiveFilePath);

                // Success
                success = true;
            }
            catch (Exception ex)
            {
                Logger.DisplayError("An error occured while archiving the file : " + sourceFilePath + ", " + ex.Message);
                success = false;
            }

            return success;
        }
    }

}
