using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Permissions;
using Microsoft.Win32;

namespace RegistryUtility
{
	 public enum TRIAL_TYPE
	 {
		  ttEXPIRES_ON_DATE,    // Expires on a specific date
		  ttEXPIRES_IN_DAYS,    // Expires once a number of days have passed
		  ttNUMBER_OF_TRIES     // Expires once the installation has been executed a number of times
	 }

	 public enum REG_KEY_TYPE
	 {
		  ktHKEY_CLASSES_ROOT,
		  ktHKEY_CURRENT_USER,
		  ktHKEY_LOCAL_MACHINE,
		  ktHKEY_USERS,
		  ktHKEY_PERFORMANCE_DATA,
		  ktHKEY_CURRENT_CONFIG
	 }

	 /// <summary>
	 /// This class was automatically generated to be used as a trial
	 /// installer information selector.
	 /// </summary>
	 [RunInstaller(true)]
	 public class Installer1 : System.Configuration.Install.Installer
	 {
		  /// <summary>
		  /// Expiration date for ttEXPIRES_ON_DATE trial type. Useful if
		  /// you want all your trial versions to expire on the same day
		  /// </summary>
		  private string m_ExpiresOnDate;

		  /// <summary>
		  /// This is the number of days from the day of installation that
		  /// the program is valid. Used when trial type is ttEXPIRES_IN_DAYS 
		  /// </summary>
		  private int m_ExpiresInDays;

		  /// <summary>
		  /// Maximum number of times that the installer is being installed.
		  /// Used when trial type is ttNUMBER_OF_TRIES. 
		  /// </summary>
		  private int m_NumberOfTries;

		  /// <summary>
		  /// Trial type uses TRIAL_TYPE enumenator
		  /// </summary>
		  private TRIAL_TYPE m_TrialType;

		  /// <summary>
		  /// Root key used for saving the installation information
		  /// </summary>
		  private REG_KEY_TYPE m_RegRootKey;

		  /// <summary>
		  /// Subkey for where the installation information is saved
		  /// </summary>
		  private String m_RegSubKey;

		  /// <summary>
		  /// Key inside the subkey, where the information will be saved.
		  /// </summary>
		  private String m_ExpirationInfoVarKeyName;

		  /// <summary>
		  /// Required designer variable.
		  /// </summary>
		  private System.ComponentModel.IContainer components = null; 

		  public Installer1()
		  {
			  // This call is required by the Designer.
			  InitializeComponent();

			   // Init must run after InitializeComponent so the defaults it sets are not
			   // overwritten.
			   Init(); 
		  }

		 /// <summary>
	     /// This member is member is called from the constructor
		 /// </summary>
 		 private void Init()
		 {
               m_ExpiresOnDate     = DateTime.Parse("01/01/1980", CultureInfo.InvariantCulture).ToString();
               m_ExpiresInDays     = 0;
               m_NumberOfTries     = 0; 
               m_TrialType         = TRIAL_TYPE.ttEXPIRES_IN_DAYS; 
               m_RegRootKey        = REG_KEY_TYPE.ktHKEY_LOCAL_MACHINE;  
			   m_RegSubKey         = "SOFTWARE\\BIMXplorer\\1.7.6";                  
			   m_ExpirationInfoVarKeyName = "Configuration";               
		 }

         /// <summary>
         /// This maps the configured root to the matching predefined registry hive and returns null
         /// for any unmapped value.
         /// </summary>
         public RegistryKey GetRegistryKey()
		 {
			 switch ( m_RegRootKey )
			 {
				  case REG_KEY_TYPE.ktHKEY_CLASSES_ROOT:
					  return Registry.ClassesRoot;	
				  case REG_KEY_TYPE.ktHKEY_CURRENT_CONFIG:
					  return Registry.CurrentConfig;				  
				  case REG_KEY_TYPE.ktHKEY_CURRENT_USER:
					  return Registry.CurrentUser;
				  case REG_KEY_TYPE.ktHKEY_LOCAL_MACHINE:
					  return Registry.LocalMachine;
				  case REG_KEY_TYPE.ktHKEY_PERFORMANCE_DATA:
					  return Registry.PerformanceData;
				  case REG_KEY_TYPE.ktHKEY_USERS:
					  return Registry.Users;
				  default:
					  return null;
			 }
		 }

         /// <summary>
         /// Indicates if the installer has already been used.
         /// </summary>
         /// <returns></returns>
		 public virtual bool InfoFound()
		 {
          	// This throws if the root enum holds a value GetRegistryKey does not map, because that
          	// method returns null then.
          	return (GetRegistryKey().OpenSubKey(m_RegSubKey) != null);
		 }

         /// <summary>
         /// Saves the information of the installation so that we can validate
         /// if the software has expired next time.
         /// </summary>
		 public virtual void RecordExpirationInfo()
		 {
			  String strKeyValue = "";

			  switch (m_TrialType)
			  {
				  case TRIAL_TYPE.ttEXPIRES_IN_DAYS:
					  // The fixed MM/dd/yyyy format with the invariant culture keeps the stored
					  // text independent of the machine's locale. The 10 characters become 20
					  // UTF-16 bytes, which encode to 28 Base64 characters.
					  strKeyValue = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
					  break;
				  case TRIAL_TYPE.ttNUMBER_OF_TRIES:
					  // The tries counter starts at zero and is encoded like the dates.
					  strKeyValue = "0";
					  break;
				  case TRIAL_TYPE.ttEXPIRES_ON_DATE:
					  strKeyValue = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
					  break;
				  default:
					  // This is reached only for a trial type value outside the declared enum
					  // members.
					  throw new Exception("Selected Trial Type does not support RecordExpirationInfo function.");
			  }
	
			  // Encrypt string 
			  strKeyValue = EncryptString(strKeyValue); 
			  // The subkey must exist before it can be opened for writing. Writing under
			  // HKEY_LOCAL_MACHINE needs administrative rights.
			  if (GetRegistryKey().OpenSubKey(m_RegSubKey, false) == null)
			  {
				  GetRegistryKey().CreateSubKey(m_RegSubKey) ;
			  }

			  // The key is reopened with write access, because the handle from the read-only check
			  // cannot set values.
			  GetRegistryKey().OpenSubKey(m_RegSubKey, true).SetValue(m_ExpirationInfoVarKeyName, strKeyValue);
 		 }

         /// <summary>
         /// Encrypts a string using bitwise XOR operator , encrypts 1 byte at time.
         /// </summary>
         /// <param name="str">String to encrypt/decrypt</param>
         /// <returns>Encrypted/Decrypted String</returns>
		 public virtual string EncryptString(string str)
		 {
 			  // Encryption is done by using bitwise XOR operator , encrypting 1 byte at time.
			  // More about XOR bitwise operator at MSDN.

			  byte[] original = System.Text.Encoding.Unicode.GetBytes(str);
			  byte[] encrypted = new byte[original.Length];
			  for (int i=0;i<original.Length;++i)
			  {
					// XOR with the byte index is its own inverse, so running this method again on
					// the decoded bytes restores the input. The index only affects the low 8 bits,
					// so the mask repeats every 256 bytes. For example, "0" in UTF-16 is 0x30
					// 0x00, which becomes 0x30 0x01.
					encrypted[i] =  (byte)(original[i] ^ i);
			  }

              // Need to pass back an ASCII string since the registry does not support
              // string containing embeded zeros
              return Convert.ToBase64String(encrypted);
		 }

          [SecurityPermission(SecurityAction.Demand)]
          public override void Install(IDictionary stateSaver)
          {
              base.Install(stateSaver);
          }

          [SecurityPermission(SecurityAction.Demand)]
          public override void Commit(IDictionary savedState)
          {
              // The base commit runs first, so a failure there throws before any trial record is
              // stored.
              base.Commit(savedState);
              // The record is written only when the subkey is absent, so a reinstall never resets
              // the trial start. The check is on the subkey, not the value, so an existing subkey
              // with no value also skips the write.
              if (!InfoFound())
              {
                  RecordExpirationInfo();
              }
          }

          [SecurityPermission(SecurityAction.Demand)]
          public override void Rollback(IDictionary savedState)
          {
              base.Rollback(savedState);
          }

          [SecurityPermission(SecurityAction.Demand)]
          public override void Uninstall(IDictionary savedState)
          {
              base.Uninstall(savedState);
          }

          #region Component Designer generated code
		  /// <summary>
		  /// Clean up any resources being used.
		  /// </summary>
		  protected override void Dispose( bool disposing )
		  {         
			   if ( disposing ) 
			   {
				   if (components != null) 
				   {
					   components.Dispose();
				   }
			   }

			   // Must always contain, includes a call to the base class
			   // implementation of Dispose();

			   base.Dispose( disposing );
		  }

		  /// <summary>
		  /// Required method for Designer support - do not modify 
		  /// the contents of this method with the code editor.
		  /// </summary>
		  private void InitializeComponent()
		  {
			   components = new System.ComponentModel.Container();
		  }

		  #endregion
	 }
}
