using System;
using System.Collections.Generic;
using System.IO;

namespace TelsaDex.ClientUpgrade.Contract
{

    /// <summary>
    /// Provide information about the upgrade package and its folders
    /// </summary>
    [Serializable]
    public class UpgradeTarget
    {
        /// <summary>
        /// Created lazily by ContextData so the property never returns null; it is serialized
        /// together with the other fields, so values placed in it must themselves be serializable.
        /// </summary>
        private Dictionary<string, object> contextData;

        /// <summary>
        /// Get/set current version.
        /// </summary>
        public string CurVersion { get; set; }

        /// <summary>
        /// Get/set package name.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Get/set package version.
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// Get/set package size.
        /// </summary>
        public long PackageSize { get; set; }

        /// <summary>
        /// Get/set package md5.
        /// </summary>
        public string PackageMD5 { get; set; }

        /// <summary>
        /// Get/set app path.
        /// </summary>
        public string AppPath { get; set; }

        /// <summary>
        /// Get/set package zip folder.
        /// </summary>
        public string ZipedPackageFolder { get; set; }

        /// <summary>
        /// Get/set extract folder.
        /// </summary>
        public string ExtractedFolder { get; set; }

        /// <summary>
        /// Get/set backup folder.
        /// </summary>
        public string BackupFolder { get; set; }

        /// <summary>
        /// Get/set NewAppFolder.
        /// </summary>
        public string NewAppFolder { get; set; }

        /// <summary>
        /// Get/set updater app folder folder.
        /// </summary>
        public string UpgradeAppBinFolder { get; set; }

        /// <summary>
        /// Get/set updater app path.
        /// </summary>
        public string UpgradeAppSelfBin { get; set; }

        /// <summary>
        /// Get context data.
        /// </summary>
        public Dictionary<string, object> ContextData
        {
            get
            {
                // First access allocates the dictionary; every later call returns that same
                // instance, so entries added by one caller are visible to all others.
                if (contextData == null)
                {
                    contextData = new Dictionary<string, object>();
                }
                return contextData;
            }
        }



        #region 

        /// <summary>
        /// BackupDirectory.
        /// </summary>
        public string BackupDirectory
        {
            // Every derived directory hangs off AppDirectory, the parent folder of AppPath, so
            // AppPath must be set to a path that has a parent before any of these are read. Parts
            // are joined with the separator and no normalising, so a folder name like "backup"
            // gives "C:\App\backup" when AppPath is "C:\App\client.exe".
            get { return AppDirectory + Path.DirectorySeparatorChar + BackupFolder; }
        }

        /// <summary>
        /// AppDirectory.
        /// </summary>
        public string AppDirectory => Directory.GetParent(AppPath).FullName;

        /// <summary>
        /// Get package path.
        /// </summary>
        public string PackagePath => PackageDirectory + Path.DirectorySeparatorChar + PackageName;


        /// <summary>
        /// Get package directory.
        /// </summary>
        public string PackageDirectory => AppDirectory + Path.DirectorySeparatorChar + ZipedPackageFolder;

        /// <summary>
        /// Extracted directory.
        /// </summary>
        public string ExtractDirectory => AppDirectory + Path.DirectorySeparatorChar + ExtractedFolder;


        /// <summary>
        /// Get NewAppDirectory.
        /// </summary>
        public string NewAppDirectory => ExtractDirectory + Path.DirectorySeparatorChar + NewAppFolder;

        /// <summary>
        /// Get UpgradeAppBinDirectory.
        /// </summary>
        public string UpgradeAppBinDirectory => ExtractDirectory + Path.DirectorySeparatorChar + UpgradeAppBinFolder;

        #endregion
    }
}
