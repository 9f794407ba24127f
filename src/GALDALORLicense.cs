using System;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

namespace GALDALOR.Instruments.Common
{
	// Tracks whether the evaluation notice has already been shown.
	internal class EvaluationNotice
	{
		/// <summary>
		/// This is process-wide and shared by every license type. It makes the evaluation notice
		/// appear at most once per process, whatever the number of controls.
		/// </summary>
		internal static bool Shown;
	}

	public class BaseLicense : License
	{
		// Reference to the license provider.
		private BaseLicenseProvider licenseProvider;

		// The current license key.
		private string licenseKey = "";
		
		// Creates and instance of this class
		public BaseLicense(BaseLicenseProvider provider, Type type, string key, bool nag)
		{
			// Setup the initial state
			this.licenseProvider = provider;
			// The stored key stays as passed in. For an empty key, validation below only decides
			// whether to show the notice and never changes LicenseKey.
			licenseKey = key;

			// If the key is empty, attempt to VALIDATE.
			if (key == "")
				key = RuntimeValidation(type);

			// Add an evaluation display
			if (nag)
			{
				bool test = true;

				// Check for a valid license
				if (key != null && key.Length > 0 && key.IndexOf("True;") != -1)
					test = false;

				if (test && !EvaluationNotice.Shown)
				{
					EvaluationNotice.Shown = true;
					MessageBox.Show("Evaluation Mode - " + type.ToString());
				}
			}

		}


		/// <summary>
		/// Returns the license key 
		/// </summary>
		public override string LicenseKey
		{
			get { return licenseKey; }
		}


		public override void Dispose()
		{
		}


		/// <summary>
		/// Computes a hash code used to correlate the software license to the target machine.
		/// </summary>
		/// <returns></returns>
		private uint WindowsDirectoryId()
		{
			uint dirId = 0;

			// Access the embedded resource key.
			RegistryKey key = Registry.ClassesRoot.OpenSubKey("{12FEF937-C3C7-48e7-BBA9-57FEF4949EEF}");
			if (key != null)
			{
				// The machine id is the hash of the string value "1" under this key. The id is 0
				// when the key or the value is absent, or when the value is not a string.
				object result = key.GetValue("1");
				if (result != null && result is System.String)
				{
					// Required key - (This key in connected with the current application extensions
					// If this identifier is removed then the licensing will fail as well as 
					// key access to the component.

					String name = (string)result;
					dirId = (uint)name.GetHashCode();
				}

				// Close the key.
				key.Close();
			}

			return dirId;
		}


		private string RuntimeValidation(Type type)
		{
			uint dirId = WindowsDirectoryId();

			// Start of the actual key access (this is the actual license)
			RegistryKey kx = Registry.LocalMachine.OpenSubKey(@"Software\TeldaNia\Instruments.Net");

			// Setup the defaults
			string result = "False;None";

			if (kx != null)
			{
				// Locate the product key within the licenses.
				string LibraryID = ("Library");
				RegistryKey key = null;

				// Locate the library key or the instance.
				key = kx.OpenSubKey(LibraryID);
				if (key == null)
				{
					LibraryID = type.Name;
					key = kx.OpenSubKey(LibraryID);
				}

				//Get the proper license.
				try
				{
					string cid = "";
					string kc = "";

					string idstamp = dirId.ToString();

					if (key != null)
					{
						cid = (string)key.GetValue("CustomerID");
						kc = (string)key.GetValue("KeyCode");

						key.Close();

						// Compute the validation code.
						string fullstamp = cid + idstamp + LibraryID;

						uint test = (uint)fullstamp.GetHashCode();
						uint licKey = 0;


						try
						{
							// An unparsable or missing KeyCode becomes 0, and 0 never validates.
							licKey = uint.Parse(kc);
						}
						catch
						{
							licKey = 0;
						}

						// On success the result carries the customer id after the "True;" marker.
						// Every other path returns "False;None".
						if (licKey != 0 && test == licKey)
							result = "True;" + cid;
					}
				}
				catch{}
				
	
				// Close the key
				kx.Close();
				
			}
			
			return result;
		}
	}


	/// <summary>
	///  The class which implements licensing.
	/// </summary>
	public class BaseLicenseProvider : LicenseProvider
	{
		// Used to override the runtime lavalidator.
		protected virtual bool IsKeyValid(string key)
		{
			return true;
		}

		/// <summary>
		/// Generates a unique case-sensitive machine id.
		/// </summary>
		/// <returns></returns>
		private uint WindowsDirectoryId()
		{
			uint dirId = 0;

			// Access the embedded resource key.
			RegistryKey key = Registry.ClassesRoot.OpenSubKey("{12FEF937-C3C7-48e7-BBA9-57FEF4949EEF}");
			if (key != null)
			{
				object result = key.GetValue("1");
				if (result != null && result is System.String)
				{
					// Required key - (This key in connected with the current application extensions
					// If this identifier is removed then the licensing will fail as well as 
					// key access to the component.

					String name = (string)result;
					dirId = (uint)name.GetHashCode();
				}

				// Close the key.
				key.Close();
			}
			return dirId;
		}


		/// <summary>
		/// Validate the license info using produced hash codes.
		/// This version uses a key hash on the user locate and part extension.
		/// </summary>
		private string RuntimeValidation(uint dirId, Type type, object instance)
		{
			// Start of the actual key access (this is the actual license)
			RegistryKey kx = Registry.LocalMachine.OpenSubKey(@"Software\TeldaNia\Instruments.Net");

			// Setup the defaults
			string result = "False;None";

			if (kx != null)
			{
				// Locate the product key within the licenses.
				string LibraryID = ("Library");
				RegistryKey key = null;

				// Locate the library key or the instance.
				key = kx.OpenSubKey(LibraryID);
				if (key == null)
				{
					LibraryID = type.Name;
					key = kx.OpenSubKey(LibraryID);
				}

				//Get the proper license.
				if (key != null)
				{
					try
					{
						string cid = "";
						string kc = "";

						string idstamp = dirId.ToString();

						cid = (string)key.GetValue("CustomerID");
						kc = (string)key.GetValue("KeyCode");

						key.Close();

						// Compute the validation code.
						string fullstamp = cid + idstamp + LibraryID;

						uint test = (uint)fullstamp.GetHashCode();
						uint licKey = 0;


						try
						{
							licKey = uint.Parse(kc);
						}
						catch
						{
							licKey = 0;
						}

						if (licKey != 0 && test == licKey)
							result = "True;" + cid;
					}
					catch{}

				}
	
				// Close the key
				kx.Close();
				
			}
			return result;
		}
		
		
		/// <summary>
		/// Provide the license object for designer.
		/// </summary>
		/// <returns></returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			BaseLicense result = null;

			// if in design mode, try to access local key (saved)
			if (context.UsageMode == LicenseUsageMode.Designtime)
			{
				// Locate existing key and check to see if result is valid.
				try
				{
					string licKey = context.GetSavedLicenseKey(type, null);
					if (licKey != null)
					{
						int index = licKey.IndexOf("True;");
						if (index != -1)
						{
							result = new BaseLicense(this, type, licKey, false);
							return result;
						}
					}
				}
				catch{}

				// return with no level 2 key.
				return new BaseLicense(this, type, "", true);
			}


			// Obtain a key and validate the license
			try
			{
				// Obtain the machine Id.
				uint dirId = WindowsDirectoryId();
							
				// Validate the authorized key (via Embedded Resource (RC) Registry Key).
				string testKey = RuntimeValidation(dirId, type, instance);
							
				

				if (testKey != null)
				{
					result = new BaseLicense(this, type, testKey, true);
				}
				else
				{
					result = new BaseLicense(this, type, "False;None", true);
				}

				// The runtime result is stored in the license context, so a later design-time
				// request can find a "True;" key there.
				context.SetSavedLicenseKey(type, result.LicenseKey);
			}
			catch 
			{
				// If something went wrong, fall back to an unlicensed key.
				result = new BaseLicense(this, type, "False;None", true);
			}

			return result;
		}
	}


	// ***************************************
	// * MARQUEE LICENSE
	// ***************************************

	public class MarqueeLicense : License
	{
		// Reference to the license provider.
		private MarqueeLicenseProvider licenseProvider;

		// The current license key.
		private string licenseKey = "";
		
		// Creates and instance of this class
		public MarqueeLicense(MarqueeLicenseProvider provider, Type type, string key, bool nag)
		{
			// Setup the initial state
			this.licenseProvider = provider;
			licenseKey = key;

			// If the key is empty, attempt to VALIDATE.
			if (key == "")
				key = RuntimeValidation(type);

			// Add an evaluation display
			if (nag)
			{
				bool test = true;

				// Check for a valid license
				if (key != null && key.Length > 0 && key.IndexOf("True;") != -1)
					test = false;

				if (test && !EvaluationNotice.Shown)
				{
					EvaluationNotice.Shown = true;
					MessageBox.Show("Evaluation Mode - " + type.ToString());
				}
			}

		}


		/// <summary>
		/// Returns the license key 
		/// </summary>
		public override string LicenseKey
		{
			get { return licenseKey; }
		}


		public override void Dispose()
		{
		}


		/// <summary>
		/// Computes a hash code used to correlate the software license to the target machine.
		/// </summary>
		/// <returns></returns>
		private uint WindowsDirectoryId()
		{
			uint dirId = 0;

			// Access the embedded resource key.
			RegistryKey key = Registry.ClassesRoot.OpenSubKey("{12FEF937-C3C7-48e7-BBA9-57FEF4949EEF}");
			if (key != null)
			{
				object result = key.GetValue("1");
				if (result != null && result is System.String)
				{
					// Required key - (This key in connected with the current application extensions
					// If this identifier is removed then the licensing will fail as well as 
					// key access to the component.

					String name = (string)result;
					dirId = (uint)name.GetHashCode();
				}

				// Close the key.
				key.Close();
			}

			return dirId;
		}


		private string RuntimeValidation(Type type)
		{
			uint dirId = WindowsDirectoryId();

			// Start of the actual key access (this is the actual license)
			RegistryKey kx = Registry.LocalMachine.OpenSubKey(@"Software\TeldaNia\Instruments.Net");

			// Setup the defaults
			string result = "False;None";

			if (kx != null)
			{
				// Locate the product key within the licenses.
				string LibraryID = ("Marquee");
				RegistryKey key = null;

				// Locate the library key or the instance.
				key = kx.OpenSubKey(LibraryID);
				if (key == null)
				{
					LibraryID = type.Name;
					key = kx.OpenSubKey(LibraryID);
				}

				//Get the proper license.
				try
				{
					string cid = "";
					string kc = "";

					string idstamp = dirId.ToString();

					if (key != null)
					{
						cid = (string)key.GetValue("CustomerID");
						kc = (string)key.GetValue("KeyCode");

						key.Close();

						// Compute the validation code.
						string fullstamp = cid + idstamp + LibraryID;

						uint test = (uint)fullstamp.GetHashCode();
						uint licKey = 0;


						try
						{
							licKey = uint.Parse(kc);
						}
						catch
						{
							licKey = 0;
						}

						if (licKey != 0 && test == licKey)
							result = "True;" + cid;
					}
				}
				catch{}
				
	
				// Close the key
				kx.Close();
				
			}
			
			return result;
		}
	}


	/// <summary>
	///  The class which implements licensing.
	/// </summary>
	public class MarqueeLicenseProvider : LicenseProvider
	{
		// Used to override the runtime lavalidator.
		protected virtual bool IsKeyValid(string key)
		{
			return true;
		}

		/// <summary>
		/// Generates a unique case-sensitive machine id.
		/// </summary>
		/// <returns></returns>
		private uint WindowsDirectoryId()
		{
			uint dirId = 0;

			// Access the embedded resource key.
			RegistryKey key = Registry.ClassesRoot.OpenSubKey("{12FEF937-C3C7-48e7-BBA9-57FEF4949EEF}");
			if (key != null)
			{
				object result = key.GetValue("1");
				if (result != null && result is System.String)
				{
					// Required key - (This key in connected with the current application extensions
					// If this identifier is removed then the licensing will fail as well as 
					// key access to the component.

					String name = (string)result;
					dirId = (uint)name.GetHashCode();
				}

				// Close the key.
				key.Close();
			}
			return dirId;
		}


		/// <summary>
		/// Validate the license info using produced hash codes.
		/// This version uses a key hash on the user locate and part extension.
		/// </summary>
		private string RuntimeValidation(uint dirId, Type type, object instance)
		{
			// Start of the actual key access (this is the actual license)
			RegistryKey kx = Registry.LocalMachine.OpenSubKey(@"Software\TeldaNia\Instruments.Net");

			// Setup the defaults
			string result = "False;None";

			if (kx != null)
			{
				// Locate the product key within the licenses.
				string LibraryID = ("Marquee");
				RegistryKey key = null;

				// Locate the library key or the instance.
				key = kx.OpenSubKey(LibraryID);
				if (key == null)
				{
					LibraryID = type.Name;
					key = kx.OpenSubKey(LibraryID);
				}

				//Get the proper license.
				if (key != null)
				{
					try
					{
						string cid = "";
						string kc = "";

						string idstamp = dirId.ToString();

						cid = (string)key.GetValue("CustomerID");
						kc = (string)key.GetValue("KeyCode");

						key.Close();

						// Compute the validation code.
						string fullstamp = cid + idstamp + LibraryID;

						uint test = (uint)fullstamp.GetHashCode();
						uint licKey = 0;


						try
						{
							licKey = uint.Parse(kc);
						}
						catch
						{
							licKey = 0;
						}

						if (licKey != 0 && test == licKey)
							result = "True;" + cid;
					}
					catch{}

				}
	
				// Close the key
				kx.Close();
				
			}
			return result;
		}
		
		
		/// <summary>
		/// Provide the license object for designer.
		/// </summary>
		/// <returns></returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			MarqueeLicense result = null;

			// if in design mode, try to access local key (saved)
			if (context.UsageMode == LicenseUsageMode.Designtime)
			{
				// Locate existing key and check to see if result is valid.
				try
				{
					string licKey = context.GetSavedLicenseKey(type, null);
					if (licKey != null)
					{
						int index = licKey.IndexOf("True;");
						if (index != -1)
						{
							result = new MarqueeLicense(this, type, licKey, false);
							return result;
						}
					}
				}
				catch{}

				// return with no level 2 key.
				return new MarqueeLicense(this, type, "", true);
			}


			// Obtain a key and validate the license
			try
			{
				// Obtain the machine Id.
				uint dirId = WindowsDirectoryId();
							
				// Validate the authorized key (via Embedded Resource (RC) Registry Key).
				string testKey = RuntimeValidation(dirId, type, instance);
							
				

				if (testKey != null)
				{
					result = new MarqueeLicense(this, type, testKey, true);
				}
				else
				{
					result = new MarqueeLicense(this, type, "False;None", true);
				}

				context.SetSavedLicenseKey(type, result.LicenseKey);
			}
			catch 
			{
				// If something went wrong, fall back to an unlicensed key.
				result = new MarqueeLicense(this, type, "False;None", true);
			}

			return result;
		}
	}
}
