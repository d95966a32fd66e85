/*
 * Applies pending updates for one component. On construction it lists the server's Update folders
 * and keeps those whose numeric names exceed the version stored for this POS, and
 * CanRunCoordinator is true only if any remain. Run reads FILES_INFO.ini for each such version and
 * copies the files listed under the component's section into the application folder. It records a
 * version only when every listed file was written, then tells the server the update is done.
 */
using ConnectivityAPI.P2P;
using Coordinator.Base;
using Coordinator.Exceptions;
using Coordinator.Helpers;
using POPsMiddleEast_Certify.Helper;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Coordinator
{
    public class Upgrade : BaseCoordinator
    {
        private const string SHARENAME = "PopsUpdate";
        private const string FILES_INFO_INI = "FILES_INFO.ini";
        private readonly string _componentName;
        private readonly string _posID;
        private readonly SharedFolder _sharedFolder;
        /// <summary>
        /// Holds the versions newer than the stored one, or null when there is nothing to do or the
        /// lookup failed.
        /// </summary>
        private int[] _versionRange;

        public Upgrade(string databaseIP, string componentName, string posID)
            : base(databaseIP)
        {
            _componentName = componentName;
            _posID = posID;

            try
            {
                SetProgressMarquee();
                ShowProgressForm();
                var serverIP = new Uri("\\\\" + databaseIP).Host;
                _sharedFolder = new SharedFolder(serverIP);
                _versionRange = GetVersionRange();
            }
            catch (Exception ex)
            {
                // The progress window is hidden either way, and the original message is kept.
                throw new SharedFolderAccessExceptions(ex.Message);
            }
            finally
            {
                HideProgressForm();
            }
        }

        public override bool CanRunCoordinator
        {
            get
            {
                return _versionRange != null && _versionRange.Length > 0;
            }
        }

        public bool HasSubscription(string productKey)
        {
            try
            {
                // Asks the REST helper whether the product key may upgrade, and any exception
                // counts as no subscription.
                var result = REST_Helper.CanUpgrade(new POPsAuthService.Models.POPsData()
                {
                    productKey = productKey
                });
                return result.Pass;
            }
            catch
            {
                return false;
            }
        }

        public override void Run()
        {
            try
            {
                ShowProgressForm();

                int versionPosition = 1;
                foreach (int version in _versionRange)
                {
                    // Each version gets an equal slice of 0 to 100, so with 4 versions the second
                    // slice runs from 25 to 50.
                    int previousProgressIncrement = (int)(((double)(versionPosition - 1) / _versionRange.Length) * 100);
                    int versionProgressIncrement = (int)(((double)versionPosition / _versionRange.Length) * 100);
                    // A missing or empty INI skips the version without advancing versionPosition,
                    // so the next version reuses that progress slice.
                    var byte_FileINI = _sharedFolder.GetFile("Update", version, FILES_INFO_INI);
                    if (byte_FileINI != null && byte_FileINI.Length > 0)
                    {
                        //reading ini file
                        var fileNames = INI.ReadSection(Encoding.UTF8.GetString(byte_FileINI), _componentName);
                        
                        //if ini file is valid
                        if (fileNames.Length > 0)
                        {
                            int overallCount = 0;
                            //for each files
                            for (int i = 0; i < fileNames.Length; i++)
                            {
                                var fileName = fileNames[i];
                                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

                                //only files that resolve inside the application folder are fetched
                                var fileContent = IsInsideBaseDirectory(filePath)
                                    ? _sharedFolder.GetFile("Update", version, fileName)
                                    : null;

                                //if file exist
                                if (fileContent != null)
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                    File.WriteAllBytes(filePath, fileContent);
                                    overallCount++;
                                }
                                // Progress inside the slice follows the file index: for slice 25
                                // to 50 with 4 files, the second file gives 25 + 2/4 × 25 = 37.
                                // Skipped files still advance it.
                                var currentProgressIncrement = previousProgressIncrement + (int)(((double)(i + 1) / fileNames.Length) * (versionProgressIncrement - previousProgressIncrement));
                                SetProgress(currentProgressIncrement);
                            }

                            // A version is recorded only if every listed file was written;
                            // otherwise the stored version stays lower and the version is picked
                            // up again next time.
                            if (fileNames.Length == overallCount)
                            {
                                IncreaseDBVersion(version);
                            }
                        }

                        versionPosition++;
                    }
                }

                _sharedFolder.UpdateFinish(_posID);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an IOException that carries only the message.
                throw new IOException(ex.Message);
            }
            finally
            {
                HideProgressForm();
            }
        }

        private void IncreaseDBVersion(int version)
        {
            // Turns the folder number back into dotted form, so 1235 becomes 1.2.3.5.
            var dbVersion = version.ToString().Insert(1, ".").Insert(3, ".").Insert(5, ".");
            // Quotes in the POS ID are doubled before it is placed in the SQL text.
            this.Database.ExecuteQuery(string.Format("UPDATE POS SET CURRENTVERSION = '{0}' WHERE POS_ID = '{1}'", dbVersion, EscapeSql(_posID)));
        }

        private int[] GetVersionRange()
        {
            try
            {
                var folders = _sharedFolder.GetDirectories("Update");
                if (folders.Length == 0)
                {
                    return null;
                }

                var dbVersion = GetDBVersion();
                var maxVersion = int.Parse(folders.OrderBy(o => o.Name).Max(o => o.Name));
                if (dbVersion < maxVersion)
                {
                    // With stored version 1234 and folders 1233, 1235 and 1236, this yields 1235
                    // and 1236 in the order the server listed them.
                    return folders.Where(o => int.Parse(o.Name) > dbVersion && int.Parse(o.Name) <= maxVersion).Select(o => int.Parse(o.Name)).ToArray();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a non-numeric folder name or an empty stored version, means
                // there is nothing to do.
                return null;
            }
        }

        private int GetDBVersion()
        {
            var value = this.Database.SelectOneValue(string.Format(
                "select CURRENTVERSION from POS where POS_ID = '" + EscapeSql(_posID) + "'"
            )).Replace(".", "").Trim();
            if (!string.IsNullOrEmpty(value))
            {
                return int.Parse(value);
            }
            else
            {
                throw new Exception();
            }
        }

        private static bool IsInsideBaseDirectory(string path)
        {
            // GetFullPath resolves .. segments first. The added trailing separator stops a sibling
            // folder whose name starts with the base name from matching, and case is ignored.
            var baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
