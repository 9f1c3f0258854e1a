using System.Collections.Generic;

namespace LicensingDashboard.Models.Sentinel.USB
{
	/// <summary>
	/// Pairs a lock selector with its lock code as passed in; nothing here validates or transforms
	/// either value.
	/// </summary>
	public class LockingCodes
	{
		public uint LockSelector { get; set; }
		public string LockCode { get; set; }

		public LockingCodes(uint lockSelector, string lockCode)
		{
		   LockSelector = lockSelector;
		    LockCode = lockCode;
		}
	}

	/// <summary>
	/// This class hold all of the key data for ONE USB key
	/// </summary>
	public class USBKey
	{
		public USBKey(uint keyID)
		{
			KeyID = keyID;
			// -99999 is just a sanity check, this field is NORMALLY filled
			// in by the task slave, we're just trying to make sure we don't 
			// get a zero or something and think that it's there.
			KeyType = unchecked((ClientProgramKeyLib.PKEY_Wrapper.PROT_TYPE)(-99999));
			// The product list is created once and its setter is private, so callers add and
			// remove products but never replace the list.
			USBProducts = new List<USBProduct>();
		}

		/// <summary>
		/// Deep clone: the key fields come from CloneKeyOnly, then each product is cloned, so the
		/// product lists are not shared.
		/// </summary>
		public USBKey CloneAll()
		{
			USBKey clone = CloneKeyOnly();
			foreach (var usbProd in USBProducts)
				clone.USBProducts.Add(usbProd.Clone());

			return clone;
		}

		public USBKey CloneKeyOnly()
		{
			// KeyID has a private setter, so it is passed through the constructor; only
			// ExtendedDataFlag and KeyType are copied after that, and the clone starts with an
			// empty product list.
			var clone = new USBKey(this.KeyID)
			{
				ExtendedDataFlag = this.ExtendedDataFlag,
				KeyType = this.KeyType
			};
			return clone;
		}

		#region Public Properties
		/// <summary>
		/// Gets the key identifier.
		/// </summary>
		/// <value>
		/// The key identifier.
		/// </value>
		public uint KeyID { get; private set; } // THIS IS THE UNIQUE Identifier FOR THE KEY

		/// <summary>
		/// Gets the type of the key. The current set of possible values:
		/// 0 = no protection o network key
		/// 1 = local net node locked
		/// 2 = network node locked
		/// 3 = IP subnet locked
		/// </summary>
		/// <value>
		/// The type of the key.
		/// </value>
		public ClientProgramKeyLib.PKEY_Wrapper.PROT_TYPE KeyType { get; set; }

		/// <summary>
		/// Gets a value indicating whether [extended data flag].
		/// </summary>
		/// <value>
		///   <c>true</c> if [extended data flag]; otherwise, <c>false</c>.
		/// </value>
		public bool ExtendedDataFlag { get; set; }

		/// <summary>
		/// Gets the USB products.
		/// </summary>
		/// <value>
		/// The USB products.
		/// </value>
		public List<USBProduct> USBProducts { get; private set; }

		#endregion
	}
}
