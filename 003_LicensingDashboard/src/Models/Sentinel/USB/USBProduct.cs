using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Caliburn.Micro;

namespace LicensingDashboard.Models.Sentinel.USB
{
	/// <summary>
	/// This class holds one product's record. It is a component of a key
	/// </summary>
	/// <seealso cref="Caliburn.Micro.PropertyChangedBase" />
	/// <seealso cref="System.ComponentModel.IDataErrorInfo" />
	public class USBProduct : PropertyChangedBase, IDataErrorInfo
	{
		private const string _productVersionRegEx = @"^([1-9]\d*)(\.)?(\d+)?$";
		private bool _isInstalled;
		private bool _anyKeyIsSelected;
		private string _productName;
		private int _keyVersionMajor;
		private int _keyVersionMinor;
		private int _version10;
		private string _productStatus;

		#region Constructors
		public USBProduct(ClientProgramKeyLib.eApplicationIndex appNdx, string productName)
		{
			ApplicationIndex = appNdx;
			ProductName = productName;
		}

		public USBProduct Clone()
		{
			// ProductVersion10 is set before ProductVersionStr2, so the copied string overrides
			// the one the setter builds; the private major and minor parts are rebuilt by the
			// setter.
			var clone = new USBProduct(ApplicationIndex, ProductName)
			{
				IsInstalled = IsInstalled,
				AnyKeyIsSelected = AnyKeyIsSelected,
				ProductStatus = ProductStatus,
				ProductVersion10 = ProductVersion10,
				ProductVersionStr2 = ProductVersionStr2,
				ProtectStatus = ProtectStatus
			};

			return clone;
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3}", ProductName, ProductVersionStr2, ProductStatus, ProtectStatus);
		}
		#endregion Constructors

		/// <summary>
		/// A product counts as empty when it has no name.
		/// </summary>
		public bool IsEmpty { get { return ProductName == null; } }
		#region Public Properties
		/// <summary>
		/// Gets the index of the application.
		/// </summary>
		/// <value>
		/// The index of the application.
		/// </value>
		// ReSharper disable once MemberCanBePrivate.Global
		public ClientProgramKeyLib.eApplicationIndex ApplicationIndex { get; }

		/// <summary>
		/// Gets the protect status. Will be 'PROTECTED' only if the target system
		/// meets the requirements of the locking code.
		/// </summary>
		public ClientProgramKeyLib.PKEY_Wrapper.PROT_STS ProtectStatus { get; set; }

		/// <summary>
		/// Clears the specified any key selected. This method should only be called by the
		/// USBKeyManagerViewModel.ILS.CS, which has access to the correct value of the 'AnyKeyIsSelected'
		/// property (hence explicitly making it an argument to this method).
		/// </summary>
		/// <param name="anyKeySelected">if set to <c>true</c> [any key selected].</param>
		// ReSharper disable once MemberCanBePrivate.Global
		public void Clear(bool anyKeySelected)
		{
			AnyKeyIsSelected = anyKeySelected;
			IsInstalled = false;
			ProductStatus = string.Empty;
			// The setter ignores values below 10, so the version and its parts are reset here.
			_version10 = _keyVersionMajor = _keyVersionMinor = 0;
			ProductVersionStr2 = string.Empty;
		}

		/// <summary>
		/// Is this product currently installed?
		/// This property starts out as 'false' and will be set to whatever the
		/// WCF Server tells us at the time USBKeyManagerViewModel.ILS is claimed.  It 
		/// can then get modified only by successfully installing (or removing) the product.
		/// If none of the keys are selected by the user, this value is basically unknown, so
		/// we just return 'false'.
		/// </summary>
		public bool IsInstalled
		{
			get { return _isInstalled; }

			set
			{
				if(_isInstalled == value)
					return;

				_isInstalled = value;
				NotifyOfPropertyChange(() => IsInstalled);
				// CanRemove is computed from IsInstalled, so it is notified at the same time.
				NotifyOfPropertyChange(() => CanRemove);
			}
		}

		/// <summary>
		/// Do any of the USB keys show selected checkbox?
		/// This property will ALWAYS return 'false' except when the UI has explicitly set it
		/// to 'true'.  Clear() is its only mutator and is called explicitly, only from the lower
		/// level USBKeyManager.CS class, which notifies the 'top-level' USBKeyManager.CS class
		/// that it should inform each USBProduct of this value by setting its property.  
		/// </summary>
		public bool AnyKeyIsSelected
		{
			get { return _anyKeyIsSelected; }
			set
			{
				if(_anyKeyIsSelected == value)
					return;

				_anyKeyIsSelected = value;
				NotifyOfPropertyChange(() => AnyKeyIsSelected);
				// CanUpgrade is computed from AnyKeyIsSelected, so it is notified at the same
				// time.
				NotifyOfPropertyChange(() => CanUpgrade);
			}
		}

		/// <summary>
		/// Gets the name of the product.  Other properties depend on this.
		/// </summary>
		public string ProductName
		{
			get { return _productName; }
			set
			{
				if(_productName == value)
					return;

				_productName = value;
				NotifyOfPropertyChange(() => ProductName);
				// ProductNameAbbrev2 is computed from the name, so it must be notified whenever
				// the name changes.
				NotifyOfPropertyChange(()=>ProductNameAbbrev2);
			}
		}


		public string ProductNameAbbrev2
		{
			// We have to force the empty string or the binding gets broken !?!
			get { return Product.Identity.AllProducts.GetProductFromUSBfeatureName(_productName)?.Abbrev2 ?? string.Empty; }
			
		}
		
		/// <summary>
		/// Gets a value indicating whether this product can ever be removed.
		/// If it is not installed, then there is nothing that we can do.
		/// </summary>
		public bool CanRemove
		{
			get { return IsInstalled; }
		}

		public bool CanUpgrade
		{
			get
			{
				if (AnyKeyIsSelected)
					return true;
				
				return false;
			}
		}


		/// <summary>
		/// Gets or sets the product version internal number.
		/// This value will be in the format 200 for 20.0 or something like 201 for
		/// a later release e.g. 20.1.  Setting this property bool sets the value of
		/// the displayable version string.
		/// </summary>
		public int ProductVersion10
		{
			get { return _version10; }
			set
			{
				// Values below 10 are ignored, so the previous version stays; Clear resets the
				// fields itself, and the zero check below is never true.
				if(value < 10)
					return;

				_version10 = value;
				double dVer = _version10;
				double dVer2 = dVer/10.0;
				// Example: 201 becomes 20.1 and displays as "20.1"; 200 displays as "20.0". The
				// format uses the current culture's decimal separator.
				ProductVersionStr2 = dVer2.ToString("###.0");

				if (_version10 == 0)
					return;

				// The major and minor parts are kept privately for IsVersionAuthorized; they are
				// set through this setter and reset by Clear, never by Clone directly.
				var result = convertVersion10_to_VersionsMajorMinor(_version10);
				_keyVersionMajor = result.Item1;
				_keyVersionMinor = result.Item2;

			}
		}

		/// <summary>
		/// Convert a version10 numeric argument into a tuple (major, minor component).
		/// </summary>
		/// <param name="version10">The version10.</param>
		/// <returns></returns>
		// ReSharper disable once MemberCanBePrivate.Global
		private MyTuple convertVersion10_to_VersionsMajorMinor(int version10)
		{
			// The last decimal digit is the minor part and the rest is the major part, e.g. 201
			// gives (20, 1). A single-digit input would make the major substring empty and
			// int.Parse throw, so callers pass values of 10 or more.
			string s = version10.ToString();
			int major = int.Parse(s.Substring(0, s.Length - 1));
			int minor = int.Parse(s.Substring(s.Length - 1, 1));

			var newtuple = new MyTuple(major, minor);
			return newtuple;
		}

		/// <summary>
		/// Determines if this key's version of the product is greater than or equal to the
		/// version being passed in as an argument.  A necessary condition 
		/// for upgrade is that the key version is greater than the installed version.
		/// If they are equal then it reduces to an upgrade/re-install issue.
		/// </summary>
		/// <param name="versionMajorMinorStr">The version major minor string.</param>
		/// <returns></returns>
		public bool IsVersionAuthorized(string versionMajorMinorStr)
		{
			// A null or empty string becomes 0, which then fails to parse as a major part in the
			// next conversion.
			int int10 = convertMajorDotMinorToVersion10(versionMajorMinorStr);
			MyTuple tup = convertVersion10_to_VersionsMajorMinor(int10);

			// Comparison is by major first, then minor; equal versions count as authorized. For
			// example, a key at 20.1 authorizes "20.0" and "20.1" but not "20.2" or "21.0".
			if(_keyVersionMajor > tup.Item1)
				return true;

			if(_keyVersionMajor < tup.Item1)
				return false;

			if(!(_keyVersionMinor < tup.Item2))
				return true;

			return false;
		}

		/// <summary>
		/// Convert a version that has an explicit decimal point (i.e. 20.1)  into the equivalu4ent
		/// int version (e.g. 201)
		/// </summary>
		/// <param name="versionMajorDotMinor">The version major dot minor.</param>
		/// <returns></returns>
		private static int convertMajorDotMinorToVersion10(string versionMajorDotMinor)
		{
			if(string.IsNullOrEmpty(versionMajorDotMinor))
				return 0;

			string[] versionComponents = versionMajorDotMinor.Split('.');
			// "20.1" gives 200 + 1 = 201. A minor part with more than one digit is added whole, so
			// "20.12" gives 212, which later splits into (21, 2).
			int nMajorPortion = int.Parse(versionComponents[0])*10;

			if(versionComponents.Length == 1)
				return nMajorPortion;


			// A trailing dot, as in "20.", leaves an empty minor part and gives major times 10
			// only.
			if(!string.IsNullOrEmpty(versionComponents[1]))
				nMajorPortion += int.Parse(versionComponents[1]);

			return nMajorPortion;
		}

		/// <summary>
		/// Gets or sets the product version string, i.e. '20.0'
		/// This string is most often set by looking at the International 
		/// version number (i.e. setting the version 10 property to something like 200).
		/// </summary>
		public string ProductVersionStr2 { get; set; }

		/// <summary>
		/// Gets or sets the status of the product, typically set by checking against the server
		/// for the suitability of this key.
		/// </summary>
		public string ProductStatus
		{
			get { return _productStatus; }
			set
			{
				if(_productStatus == value)
					return;

				_productStatus = value;
				NotifyOfPropertyChange(() => ProductStatus);
			}
		}

		public bool KeyAuthorizesInstalledProduct { get; private set; }
		/// <summary>
		/// Gets a value indicating whether this USBKey base should allow this product to
		/// be de-activated.
		/// Here is where we make sure that the key's version is equal or greater than the installed
		/// version.  If the key's version is greater than the installed version, then we must defer
		/// to the ProductVersion10 (or version4 component that we are given) to determine if the key
		/// is suitable to de-activate the product.
		/// </summary>
		/// <param name="installedVersion4">The installed version4.</param>
		/// <returns></returns>
		public bool SetKeyAuthorizesInstalledProduct(string installedVersion4)
		{
			KeyAuthorizesInstalledProduct = false;

			string[] versionMajorMinor = installedVersion4.Split('.');
			if(versionMajorMinor.Length >= 2)
			{
				// A null installedVersion4 throws on Split above; the property is reset to false
				// before that, so a failed call leaves it false.
				string sMajorDotMinor = versionMajorMinor[0] + "." + versionMajorMinor[1];

				KeyAuthorizesInstalledProduct = IsVersionAuthorized(sMajorDotMinor);
			}
			return KeyAuthorizesInstalledProduct;
		}

		#endregion
		#region IDataErrorInfo members
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		string IDataErrorInfo.Error
		{
			get { return null; }
		}

		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		string IDataErrorInfo.this[string columnName]
		{
			get
			{
				switch(columnName)
				{
					// The column name checked is "ProductVersion", but the value validated is
					// ProductVersionStr2. An empty string counts as valid.
					case @"ProductVersion":
					{
						if(string.IsNullOrEmpty(ProductVersionStr2))
							break;

						if(!Regex.IsMatch(ProductVersionStr2, _productVersionRegEx))
							return @"Invalid Version";
						break;
					}
				}

				return string.Empty;
			}
		}
		#endregion
		#region private members
		private class MyTuple
		{
			public MyTuple(int item1, int item2)
			{
				Item1 = item1;
				Item2 = item2;
			}

			public int Item1 { get; }
			public int Item2 { get; }
		}
		#endregion 
	}
}
