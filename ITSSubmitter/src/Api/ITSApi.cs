/*
 * Wraps a SOAP web service client in static methods that each call one operation with the
 * credentials in SubmitOptions. Each method stores the returned code and text in the shared
 * ErrorCode and strResponse fields and passes them to HandleResponse. HandleResponse copies
 * positive codes into SubmitOptions and logs them. InitializeWebServiceVars must run first,
 * because ws starts null and every call goes through it. PutFile zips the claim file next to
 * itself and uploads it as Base64; GetFile decodes a Base64 zip, unpacks it into the receive file,
 * strips its line breaks and archives it. Exceptions are logged and swallowed, so callers learn
 * the outcome from ErrorCode and SubmitOptions, not from a throw.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ITSLibrary;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
namespace ITSSubmitter.Api
{
    class ITSApi
    {
        #region Variable Declaration

        /// <summary>
        /// Shared client used by every operation; it stays null until InitializeWebServiceVars
        /// creates it.
        /// </summary>
        public static ITSSubmitter.ITSWS.ITSWS ws = null;
        /// <summary>
        /// Holds the last result; each call overwrites it.
        /// </summary>
        public static ITSSubmitter.ITSWS.ITSReturn wsr = null;

        /// <summary>
        /// Starts at -100, which is neither 0 nor positive: Authenticate returns false for it, and
        /// HandleResponse logs nothing for it.
        /// </summary>
        public static int ErrorCode = -100;
        public static string strResponse = string.Empty;

        #endregion Variable Declaration

        #region WebService Initializations

        public static void InitializeWebServiceVars()
        {
            // This sets the protocol for the whole process, so it must run before the client makes
            // its first request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ws = new ITSWS.ITSWS();
            wsr = new ITSWS.ITSReturn();
        }

        #endregion WebService Initializations

        public static bool Authenticate()
        {
            // Only Authenticate resets the code, so a throw here yields false and does not reuse
            // an earlier success.
            ErrorCode = -100;
            try
            {
                Logger.ToDebug("Authenticate");
                wsr = ws.Authenticate(SubmitOptions.UserId, SubmitOptions.Password);
                ErrorCode = wsr.ErrorCode;
                strResponse = wsr.Response;
                HandleResponse(ErrorCode, strResponse, false);
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
            }
            return (ErrorCode == 0);
        }

        public static void ChangePassword()
        {
            try
            {
                Logger.ToDebug("ChangePassword");
                wsr = ws.ChangePassword(SubmitOptions.UserId, SubmitOptions.Password, SubmitOptions.NewPassword);
                ErrorCode = wsr.ErrorCode;
                strResponse = wsr.Response;
                HandleResponse(ErrorCode, strResponse, false);
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
            }
        }

        public static void SendRequest()
        {
            try
            {
                Logger.ToDebug("SendRequest");
                string strParamData = string.Empty;
                wsr = ws.SendRequest(SubmitOptions.UserId, SubmitOptions.Password, SubmitOptions.MessageType, strParamData);
                ErrorCode = wsr.ErrorCode;
                // The response is Base64 of UTF-8 text; a malformed string throws FormatException
                // after ErrorCode is already set, and the catch below handles it.
                byte[] rawData = Convert.FromBase64String(wsr.Response);
                strResponse = System.Text.Encoding.UTF8.GetString(rawData);
                HandleResponse(ErrorCode, strResponse, false);
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
            }
        }

        public static void PutFile()
        {
            try
            {
                // An empty claim path skips the whole upload.
                if (SubmitOptions.ClaimFile.Length > 0)
                {
                    Logger.ToDebug("PutFile");
                    Crc32 crc = new Crc32();

                    String zipFileName;
                    int index = SubmitOptions.ClaimFile.LastIndexOf('.');
                    // A dot at index 0 is treated as "no extension", so ".837" becomes ".837.zip";
                    // so is a dot in a folder name.
                    if (index > 0 && index > SubmitOptions.ClaimFile.LastIndexOfAny(new[] { '\\', '/' }))
                    {
                        zipFileName = SubmitOptions.ClaimFile.Substring(0, index);
                    }
                    else
                    {
                        zipFileName = SubmitOptions.ClaimFile;
                    }

                    zipFileName += ".zip";

                    // Any zip left from an earlier run is replaced.
                    if (File.Exists(zipFileName))
                    {
                        File.Delete(zipFileName);
                    }

                    Logger.ToDebug("CreateZipFiles : strZipFileName = " + zipFileName);
                    ZipOutputStream zos = new ZipOutputStream(File.Create(zipFileName));

                    // SharpZipLib levels run from 0 to 9; 5 is a middle setting.
                    zos.SetLevel(5);

                    bool bRet = ITSLibrary.FileUtil.ZipAFile(SubmitOptions.ClaimFile, crc, zos);

                    zos.Finish();
                    zos.Close();

                    // When ZipAFile reports failure, nothing is sent and no response is handled.
                    if (bRet)
                    {
                        byte[] postData = ITSLibrary.FileUtil.readByteArrayFromFile(zipFileName);

                        if (postData != null)
                        {
                            string zipData = Convert.ToBase64String(postData);

                            wsr = ws.PutFile(SubmitOptions.UserId, SubmitOptions.Password, SubmitOptions.MessageType, zipData);

                            ErrorCode = wsr.ErrorCode;
                        }

                        strResponse = wsr.Response;
                        HandleResponse(ErrorCode, strResponse, false);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
            }
        }

        public static void GetFile(bool bShowMessage)
        {
            try
            {
                Logger.ToDebug("GetFile");
                wsr = ws.GetFile(SubmitOptions.UserId, SubmitOptions.Password, SubmitOptions.MessageType);
                ErrorCode = wsr.ErrorCode;
                // The payload is decoded only on code 0; on any other code, Response is the
                // message text.
                if (ErrorCode == 0)
                {
                    byte[] receivedBytes = Convert.FromBase64String(wsr.Response);

                    // The zip goes to a fixed name in the working directory and is overwritten on
                    // each call.
                    BinaryWriter writer = new BinaryWriter(new FileStream("recvfile.zip", FileMode.Create));
                    try
                    {
                        writer.Write(receivedBytes);
                    }
                    finally
                    {
                        writer.Close();
                    }

                    ITSLibrary.FileUtil.UnZipFile("recvfile.zip", SubmitOptions.ReceiveFile);
                    /* some 835 files have logical problem when we see chars like "\r" and "\n", so its opted to clean up that data */
                    string fileContent = ITSLibrary.FileUtil.VerifyAndGetFileContents(SubmitOptions.ReceiveFile, "835 file");
                    fileContent = fileContent.Replace("\n", "").Replace("\r", "");
                    File.WriteAllText(SubmitOptions.ReceiveFile, fileContent);
                    // The archived copy gets the receive file's base name with a ".txt" extension.
                    ITSLibrary.FileUtil.HandleArchiveFile(SubmitOptions.ReceiveFile, SubmitOptions.Archive835Folder,
                        Path.GetFileNameWithoutExtension(SubmitOptions.ReceiveFile) + ".txt");
                }
                else
                {
                    strResponse = wsr.Response;
                }
                HandleResponse(ErrorCode, strResponse, bShowMessage);
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
            }
        }

        /// <summary>
        /// Codes of 0 or below are ignored; newlines are flattened to spaces so RespMessage is one
        /// line.
        /// </summary>
        public static void HandleResponse(int ErrorCode, string strResponse, bool bShowMessage)
        {
            if (ErrorCode > 0)
            {
                SubmitOptions.ErrorCode = ErrorCode.ToString();
                SubmitOptions.RespMessage = strResponse.Replace("\n", " ");
                Logger.DisplayError("Error Code : " + ErrorCode.ToString() + " : " + strResponse);
            }
        }
    }
}
