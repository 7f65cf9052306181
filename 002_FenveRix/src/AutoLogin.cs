using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;


namespace FenveRix
{
    /// <summary>
    /// Class that keeps username and password.
    /// </summary>
    public class AutoLoginInfo
    {
        public bool loginAutomatically;
        public string userName;
        public string password;
        /// <summary>
        /// 0 marks a password login rather than one tied to a Facebook user id.
        /// </summary>
        public long fbuid;   // 0 means not a Fb login.
    }

    /// <summary>
    /// Stores one saved login in a file encrypted with the caller's key and bound to the C: volume
    /// serial, so a copy on another machine is rejected and deleted.
    /// </summary>
    public class AutoLogin
    {
        public const string DEFAULT_CFG_PATH = @"\Brinono Games\Community";	// AutoLogin Config file path.
        public const string DEFAULT_CFG_FILE = @"\user.cfg";	// Default Config file.

        private string filePath;	// File path with file name.
        private string key;   // Key to decrypt and encrypt data.

        /// <summary>
        /// Funcation for getting Voulume Information
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern long GetVolumeInformation(
            string PathName,
            StringBuilder VolumeNameBuffer,
            uint VolumeNameSize,
            ref uint VolumeSerialNumber,
            ref uint MaximumComponentLength,
            ref uint FileSystemFlags,
            StringBuilder FileSystemNameBuffer,
            uint FileSystemNameSize);

        private bool useAppData = true;

        /// <summary>
        /// Default Constructor.
        /// Set file Path with default constants.
        /// </summary>
        public AutoLogin(string key)
        {
            // The constructor creates the folder under the user's application data right away.
            filePath = DetermineFilePath(DEFAULT_CFG_PATH) + DEFAULT_CFG_FILE;
            this.key = key;
        }

        /// <summary>
        /// Set file path.
        /// </summary>
        /// <param name="filePath">File path with file name.</param>
        public void SetFilePath(string filePath, bool useAppData)
        {
            this.filePath = filePath;
            // Nothing shown reads useAppData; the path given here is used as is.
            this.useAppData = useAppData;
        }

        /// <summary>
        /// Get File Path.
        /// </summary>
        public string GetFilePath()
        {
            return this.filePath;
        }

        /// <summary>
        /// Save Log-in and Password.
        /// </summary>
        /// <param name="user">User Name</param>
        /// <param name="pass">Password.</param>
        /// <returns>bool, True if saving Log-in was successful.</returns>
        public bool SaveLogin(string user, string pass, bool autoLogin)
        {
            return this.SaveLogin(user, pass, autoLogin, 0);
        }

        public bool SaveLogin(string user, string pass, bool autoLogin, long fbuid)
        {

            try
            {
                // preparing to write on the file.
                string sText;

                // Stored as space-separated fields: auto, yes or no, user, password, serial, uid.
                // User name and password are escaped, so a space in either stays in its field.
                sText = "auto " +
                     (autoLogin ? "yes " : "no ") +
                    Uri.EscapeDataString(user) + ' ' + Uri.EscapeDataString(pass) + ' ' + GetVolumeSerial("C") + ' ' +
                    fbuid;

                string content = EncDec.Encrypt(sText, this.key);

                using (StreamWriter writer = new StreamWriter(this.filePath))
                {
                    writer.Write(content);
                }
                return true;
            }
            catch
            {
                // Any failure, including encryption or a locked file, is reported as false with no
                // detail.
                return false;
            }
        }




        /// <summary>
        /// Provide User and Password info.
        /// </summary>
        /// <returns>AutoLoginInfo, or null if no valid saved information exists.</returns>
        public AutoLoginInfo GetLogin()
        {
            // A missing file returns null without touching the disk.
            if (!File.Exists(this.filePath))
            {
                return null;
            }

            try
            {
                StreamReader reader = new StreamReader(this.filePath);

                string content = reader.ReadToEnd();

                reader.Close();

                string line = EncDec.Decrypt(content, this.key);

                string[] param = line.Split(' ');


                // A serial that differs means the file came from another volume, so it is removed
                // rather than reused.
                if (GetVolumeSerial("C") != param[4])
                {
                    File.Delete(this.filePath);
                    return null;
                }

                AutoLoginInfo ret = new AutoLoginInfo();

                ret.loginAutomatically = param[1] == "yes";
                ret.userName = Uri.UnescapeDataString(param[2]);
                ret.password = Uri.UnescapeDataString(param[3]);
                // Files without a sixth field load with a uid of 0.
                ret.fbuid = (param.Length > 5)? Convert.ToInt64(param[5]) : 0;
                return ret;
            }
            catch  
            {
                // Any decryption or parse failure deletes the file, so a corrupt or wrong-key file
                // never survives a read.
                File.Delete(this.filePath);
                return null;
            }

        }

        /// <summary>
        /// Unregister auto login file but still keep username and password in the file.
        /// </summary>
        public void RemoveAutoLogin()
        {
            try
            {
                StreamReader reader = new StreamReader(this.filePath);

                string content = reader.ReadToEnd();

                reader.Close();

                string line = EncDec.Decrypt(content, this.key);

                string[] param = line.Split(' ');


                // A file from another volume is deleted and not written again.
                if (GetVolumeSerial("C") != param[4])
                {
                    File.Delete(this.filePath);
                    return;
                }

                 // Rewrites the same user and password with automatic login off, keeping the
                 // stored uid.
                 this.SaveLogin(Uri.UnescapeDataString(param[2]),Uri.UnescapeDataString(param[3]),false,(param.Length>5)?Convert.ToInt64(param[5]):0);

            }
            catch 
            {
                File.Delete(this.filePath);
            }
        }

        /// <summary>
        /// Delete All User-Password auto loign data.
        /// </summary>
        public void DeleteAutoLoginData()
        {
            try
            {
                File.Delete(this.filePath);
            }
            catch { }
        }

        /// <summary>
        /// Build up file path.
        /// </summary>
        /// <param name="filePath">file path.</param>
        private string DetermineFilePath(string filePath)
        {
                string userdocs = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + filePath;
                CreateDirectory(new DirectoryInfo(userdocs));

                return userdocs;
        }

        /// <summary>
        /// Create the directory and any missing parent directories.
        /// </summary>
        public static void CreateDirectory(DirectoryInfo dirInfo)
        {
            // Walks up to the first existing ancestor, then creates each missing level on the way
            // back down.
            if (dirInfo.Parent != null && !dirInfo.Exists)
            {
                CreateDirectory(dirInfo.Parent);
            }
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }
        }

        /// <summary>
        /// Get Volume Serial Number.
        /// </summary>
        internal static string GetVolumeSerial(string strDriveLetter)
        {
            uint serNum = 0;
            uint maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256);	// Label


            UInt32 VolFlags = new UInt32();
            StringBuilder FileSystemName = new StringBuilder(256);	// file system
            strDriveLetter += @":\";


            // The return value is not checked; on failure serNum stays 0 and "0" is returned.
            long ret = GetVolumeInformation(
                strDriveLetter, VolLabel, (UInt32)VolLabel.Capacity,
                ref serNum, ref maxCompLen, ref VolFlags,
                FileSystemName, (UInt32)FileSystemName.Capacity);

            return Convert.ToString(serNum);
        }
    }
}
