/*
 * Sends claim files to an SFTP server and pulls result files from it with SSH.NET, driven by
 * SubmitOptions. Start decrypts the stored password with a machine-specific key. Depending on
 * StartMode, it then uploads the claim file, pulls files from two remote folders (general and
 * medical), or both, choosing test or production paths. Each connection is opened, used and
 * disconnected inside one method. Failures are logged and recorded in SubmitOptions.ErrorCode and
 * RespMessage rather than thrown. Pulled files are sorted by extension into the remittance or
 * received folder, then moved into a "done" subfolder on the server.
 */
using ITSLibrary;
using ITSLibrary.Enum;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ITSSubmitter.Service
{
    public class DentalXChange
    {
        /// <summary>
        /// Optional callback set by each Start call; LogMessage writes to it as well as to the
        /// debug log.
        /// </summary>
        private static Action<string> logger = null;

        private static readonly string testFromFolder = "/TEST/fromEHG/";
        private static readonly string prodFromFolder = "/fromEHG/";
        private static readonly string testMedicalFromFolder = "/Medical/fromEHG/TEST/";
        private static readonly string prodMedicalFromFolder = "/Medical/fromEHG/";
        private static readonly string testToFolder = "/TEST/toEHG/";
        private static readonly string prodToFolder = "/toEHG/";
        private static readonly string testMedicalToFolder = "/Medical/toEHG/TEST/";
        private static readonly string prodMedicalToFolder = "/Medical/toEHG/";
        /// <summary>
        /// Every uploaded name must begin with this prefix plus the organization id and end with
        /// this extension; see UploadFileToServer.
        /// </summary>
        private static readonly string filePrefix = "Axium.";
        private static readonly string fileExtension = ".837";
        private const string MedicalType = "MCD";

        public static void Start(Action<string> logMethod = null)
        {
            logger = logMethod;
            var serverUrl = SubmitOptions.ServerUrl;
            var organizationId = SubmitOptions.OrganizationId;
            var userId = SubmitOptions.UserId;
            var password = SubmitOptions.Password;
            string decryptedPassword = null;
            try
            {
                // If decryption fails, the error is recorded and nothing is sent or received.
                decryptedPassword = Encrypt.MachineSpecificDecrypt(password);
            }
            catch (Exception ex)
            {
                Logger.DisplayError(ex);
                SubmitOptions.ErrorCode = "Password error";
                SubmitOptions.RespMessage = ex.Message;
                return;
            }

            if (IsSending(SubmitOptions.StartMode))
            {
                // For example, MessageType "mcd" with UseTestServer gives "/Medical/toEHG/TEST/",
                // and any other type in production gives "/toEHG/".
                var targetDirectory = IsMedicalClaim(SubmitOptions.MessageType)
                    ? SubmitOptions.UseTestServer ? testMedicalToFolder : prodMedicalToFolder
                    : SubmitOptions.UseTestServer ? testToFolder : prodToFolder;
                var sourceFilePath = SubmitOptions.ClaimFile;
                SubmitClaims(serverUrl, organizationId, userId, decryptedPassword, targetDirectory, sourceFilePath, filePrefix,
                    fileExtension);
            }

            if (IsReceiving(SubmitOptions.StartMode))
            {
                // Receiving polls both the general and the medical folder whatever the
                // MessageType, each over its own connection.
                PullFiles(decryptedPassword, SubmitOptions.UseTestServer ? testFromFolder : prodFromFolder);
                PullFiles(decryptedPassword, SubmitOptions.UseTestServer ? testMedicalFromFolder : prodMedicalFromFolder);
            }
        }

        private static void LogMessage(string msg)
        {
            Logger.ToDebug(msg);
            logger?.Invoke(msg);
        }

        private static bool IsMedicalClaim(string messageType)
        {
            return messageType.Equals(MedicalType, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSending(ApiMode startMode)
        {
            // BatchSendGet counts as both sending and receiving, so Start does the upload first
            // and then the pulls.
            return startMode == ApiMode.BatchSendGet || startMode == ApiMode.BatchSend;
        }

        private static bool IsReceiving(ApiMode startMode)
        {
            return startMode == ApiMode.BatchSendGet || startMode == ApiMode.BatchGet;
        }

        private static void SubmitClaims(string host, string organizationID, string username, string password,
            string uploadDirectory, string sourceFilePath, string requiredFilePrefix, string requiredFileExtension)
        {
            try
            {
                LogMessage("---Submitting Files---");
                LogMessage($"Connecting to DentalXChange SFTP server: {host}");
                // The outer catch covers connect failures and the inner one upload failures; both
                // set ErrorCode.
                using (var client = new SftpClient(host, username, password))
                {
                    client.Connect();
                    try
                    {
                        LogMessage($"Reading file: {sourceFilePath}");
                        UploadFileToServer(client, organizationID, uploadDirectory, sourceFilePath, requiredFilePrefix,
                            requiredFileExtension);

                        LogMessage("File successfully uploaded");
                    }
                    catch (Exception e)
                    {
                        Logger.DisplayError(e);
                        SubmitOptions.ErrorCode = "File Error";
                        SubmitOptions.RespMessage = e.Message;
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
                SubmitOptions.ErrorCode = "SftpClient error";
                SubmitOptions.RespMessage = e.Message;
            }
        }

        private static void PullFiles(string password, string downloadDirectory)
        {
            try
            {
                LogMessage("---Pulling Files---");
                LogMessage($"Connecting to DentalXChange SFTP server: {SubmitOptions.ServerUrl}");
                // Uses the same ServerUrl and UserId that Start read, with the password already
                // decrypted.
                using (var client = new SftpClient(SubmitOptions.ServerUrl, SubmitOptions.UserId, password))
                {
                    client.Connect();
                    try
                    {
                        LogMessage("Pulling file list");
                        // The list is taken once, before any download, so files that arrive during
                        // the run wait for the next run.
                        var files = GetNewFilesOnServer(client, downloadDirectory);

                        // Each file is archived right after its download. DownloadFile reports its
                        // own errors, and a file that failed to download stays on the server.
                        files.ForEach(fileName =>
                        {
                            LogMessage($"Pulling file {fileName}");
                            if (DownloadFile(client, downloadDirectory, fileName))
                            {
                                LogMessage($"Deleting file {fileName} from the server");
                                ArchiveFileOnServer(client, downloadDirectory, fileName);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.DisplayError(e);
                        // Failures at this level set only RespMessage and leave ErrorCode as it
                        // was.
                        SubmitOptions.RespMessage = e.Message;
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.DisplayError(e);
                SubmitOptions.ErrorCode = "SftpClient error";
                SubmitOptions.RespMessage = e.Message;
            }
        }

        private static void UploadFileToServer(SftpClient client, string organizationID, string uploadDirectory,
            string sourceFilePath, string requiredFilePrefix, string requiredFileExtension)
        {
            // Opening the file first means a missing file throws before a name is built;
            // SubmitClaims then reports it as "File Error".
            using (var uploadFileStream = File.OpenRead(sourceFilePath))
            {
                var newFilename = Path.GetFileName(sourceFilePath);
                var validStart = $"{requiredFilePrefix}{organizationID}";
                if (!newFilename.StartsWith(validStart))
                {
                    newFilename = $"{validStart}_{newFilename}";
                }

                if (Path.GetExtension(newFilename) != requiredFileExtension)
                {
                    newFilename = $"{newFilename}{requiredFileExtension}";
                }

                // The local-time stamp goes before the final extension; two uploads of the same
                // file within one second get the same name.
                newFilename = $"{Path.GetFileNameWithoutExtension(newFilename)}_{DateTime.Now.ToString("yyyyMMddHHmmss")}{Path.GetExtension(newFilename)}";

                var remoteFilePath = $"{uploadDirectory}{newFilename}";
                client.UploadFile(uploadFileStream, remoteFilePath);
            }
        }

        private static bool Is835(string fileName)
        {
            // Only the last extension counts, so "a.835.bak" is not a remittance file.
            return Path.GetExtension(fileName).Equals(".835");
        }

           private static List<string> GetNewFilesOnServer(SftpClient client, string downloadDirectory)
        {
            return client.ListDirectory(downloadDirectory)
                .Where(f => {
                    if (!f.IsDirectory) {
                        // ERA keeps only .835 files, Response keeps everything else and All keeps
                        // both; any other ReceiveType value matches nothing, and directories are
                        // always skipped.
                        if (SubmitOptions.ReceiveType == ReceiveType.All
                            || (SubmitOptions.ReceiveType == ReceiveType.ERA && Is835(f.Name))
                            || (SubmitOptions.ReceiveType == ReceiveType.Response && !Is835(f.Name))) {
                            return true;
                        }
                    }
                    return false;
                })
                .Select(f => f.Name)
                .ToList();
        }

        private static bool DownloadFile(SftpClient client, string downloadDirectory, string fileName)
        {
            var fromPath = Path.Combine(downloadDirectory, fileName);
            // Remittance (.835) files go to RemittanceFilesFolder and all other files to
            // ReceivedFilesFolder.
            var destinationRoot = Is835(fileName) ? SubmitOptions.RemittanceFilesFolder : SubmitOptions.ReceivedFilesFolder;
            var savingLocation = Path.Combine(destinationRoot, fileName);
            try
            {
                // An existing local file is kept as it is, yet the method still returns true, so
                // the remote copy is archived anyway.
                if (!File.Exists(savingLocation))
                {
                    using (var file = File.Create(savingLocation))
                    {
                        client.DownloadFile(fromPath, file);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                SubmitOptions.ErrorCode = "File Error";
                // The message is appended, so failures on several files accumulate in one
                // RespMessage.
                SubmitOptions.RespMessage += $"Error occured while downloading {savingLocation}";
                Logger.DisplayError(SubmitOptions.RespMessage);
                Logger.DisplayError("Exception is: " + e.ToString());
                // A partly written file would be taken as received on the next run.
                if (File.Exists(savingLocation))
                {
                    File.Delete(savingLocation);
                }
                return false;
            }
        }

        private static void ArchiveFileOnServer(SftpClient client, string downloadDirectory, string fileName)
        {
            var fromPath = Path.Combine(downloadDirectory, fileName);
            // For example, "/fromEHG/" and "a.835" give "/fromEHG/done/a.835".
            var toPath = $"{downloadDirectory}done/{fileName}";
            try {
                // If an archived copy already exists, the new remote file is deleted rather than
                // renamed over it.
                if (client.Exists(toPath))
                {
                    client.Delete(fromPath);
                }
                else
                {
                    client.RenameFile(fromPath, toPath);
                }
            }
            catch (Exception e)
            {
                // A failure here is recorded but does not stop the remaining files in the list.
                SubmitOptions.ErrorCode = "File Error";
                SubmitOptions.RespMessage += $"Error occured while renaming {fromPath} to {toPath}";
                Logger.DisplayError(SubmitOptions.RespMessage);
            }
        }
    }
}
