/*
 * Defines the built-in default settings that every new DiscoverConfiguration starts with, as a
 * flat list of Setting objects keyed by a dotted Name. The constructor only fills memory; the
 * extension methods in DiscoverConfigurationExtention decide what survives. LoadFromDB inserts
 * into the database only those defaults whose Name is absent there, then swaps this list for the
 * stored rows. Once a row exists, its stored Value wins over the default written here, so changing
 * a default below affects only databases that lack that Name.
 */
using DatabaseService;
using System;
using System.Collections.Generic;

namespace Discover.Configuration
{
	/// <summary>
	/// Carries the whole configuration as one mutable list and no other state. Lookups, grouping,
	/// import and export are extension methods that read or replace Settings, so code still holding
	/// the old list will not see a list swapped in by LoadFromDB or LoadFromJSON.
	/// </summary>
	public class DiscoverConfiguration
	{
		/// <summary>
		/// Names use dot-separated prefixes, such as "CreditHandler.ELBENEX" or "TempMonitor.3", which
		/// GetSettingGroup relies on for grouping. Choices is a "Label: number" map for a
		/// selectable setting, and Value holds the label, not the number.
		/// </summary>
		public List<Setting> Settings { get; set; }

		/// <summary>
		/// Builds a fresh default list on every construction without touching the database, so an
		/// instance always starts with the same defaults apart from the generated "Name" value.
		/// Callers need LoadFromDB afterwards to see stored values; until then GetSetting, which
		/// reads only this list, answers from these defaults. A Name that appears twice in the list
		/// is inserted only once by LoadFromDB, because the first copy joins its working list
		/// before the second is checked.
		/// </summary>
		public DiscoverConfiguration()
		{
			// Used only for the numeric suffix of the "Name" setting. DateTime.UtcNow formatted as
			// yyyyMMdd gives eight digits for year, month and day. rnd.Next(9999) then adds a
			// value from 0 to 9998 with no zero padding, so a random 42 yields "DISCOVER", the
			// eight date digits, then "42", and the total length varies. Two instances built on
			// the same UTC day can get the same name, but LoadFromDB stores this value only when
			// the database has no "Name" row yet, so later constructions never replace a stored
			// name.
			Random rnd = new Random();

			// Every Value is a string, including numbers and booleans, so readers must parse it.
			// Boolean switches use "True" and "False" with the map "{ True: 1, False: 0 }".
			// Entries that omit Choices or LocalOnly leave those properties at the Setting type's
			// own defaults. The TempMonitor entries form five numbered blocks, 1 to 5, each with
			// Areas, Offset, Max and Shutdown, so GetSettingGroup("TempMonitor.2") returns exactly
			// those four rows. Names must match database rows character for character, since every
			// lookup compares Name by equality or StartsWith.
			Settings = new List<Setting>()
			{
				new Setting {Name = "CreditHandler.Client", Value = "Demo", Choices="{ Rfid: 3, Heartland: 2, ELBENEX: 1, Demo: 0 }", LocalOnly=true},
				new Setting {Name = "CreditHandler.CreditHandlerCCReloadAmounts", Value = "10,25,50"},
				new Setting {Name = "CreditHandler.OfflineSales", Value = "False", Choices="{ True: 1, False: 0 }"},
				new Setting {Name = "CreditHandler.OfflineCreditCardSales", Value = "False", Choices="{ True: 1, False: 0 }"},
				new Setting {Name = "CreditHandler.OfflineSalesDefaultBalance", Value = "0"},
				new Setting {Name = "CreditHandler.MaxNumberOfAttempts", Value = "100"},
				new Setting {Name = "CreditHandler.MaxLifetime", Value = "30"},
				new Setting {Name = "CreditHandler.RetryIntervalSeconds", Value = "300"},
				new Setting {Name = "CreditHandler.CancelationAudioAlert", Value = "True", Choices="{ True: 1, False: 0 }"},
				new Setting {Name = "CreditHandler.StoredValueName", Value = "Loyalty"},
				new Setting {Name = "CreditHandler.CashCard.Prefix", Value = "VE"},
				new Setting {Name = "CreditHandler.CashCard.Uri", Value = string.Empty},
				new Setting {Name = "CreditHandler.CashCard.WebToken", Value = string.Empty},
				new Setting {Name = "CreditHandler.NayaxLynx.Url", Value = string.Empty},
				new Setting {Name = "CreditHandler.NayaxLynx.Username", Value = string.Empty},
				new Setting {Name = "CreditHandler.NayaxLynx.Password", Value = string.Empty},
				new Setting {Name = "CreditHandler.NayaxLynx.TokenId", Value = string.Empty},
				new Setting {Name = "CreditHandler.OneCard.Url", Value = string.Empty},
				new Setting {Name = "CreditHandler.OneCard.DevKey", Value = string.Empty},
				new Setting {Name = "CreditHandler.OneCard.OperatorId", Value = string.Empty},
				new Setting {Name = "CreditHandler.OneCard.Pin", Value = string.Empty},
				new Setting {Name = "CreditHandler.OneCard.TerminalId", Value = string.Empty},
				new Setting {Name = "CreditHandler.Swipe.Prefix", Value = string.Empty},
				new Setting {Name = "CreditHandler.Heartland.Uri", Value = "https://api2-c.heartlandportico.com/Hps.Exchange.PosGateway/PosGatewayService.asmx"},
				new Setting {Name = "CreditHandler.Heartland.LicenseId", Value = "<heartland-license-id>"},
				new Setting {Name = "CreditHandler.Heartland.SiteId", Value = "<heartland-site-id>"},
				new Setting {Name = "CreditHandler.Heartland.DeviceId", Value = "<heartland-device-id>"},
				new Setting {Name = "CreditHandler.Heartland.Username", Value = "<heartland-username>"},
				new Setting {Name = "CreditHandler.Heartland.Password", Value = "<heartland-password>"},
				new Setting {Name = "CreditHandler.Heartland.DeveloperId", Value = "<heartland-developer-id>"},
				new Setting {Name = "CreditHandler.Heartland.VersionNbr", Value = "<heartland-version-number>"},
				new Setting {Name = "CreditHandler.Heartland.EncryptionVersionType", Value = "02"},
				new Setting {Name = "CreditHandler.Heartland.TalveNoToken", Value = "<api-token>"},
				new Setting {Name = "CreditHandler.Heartland.TalveNoUri", Value = "https://dev.apollo.example/v1/"},
				new Setting {Name = "CreditHandler.ELBENEX.CardRegistrationsEnabled", Value = "False", Choices="{ True: 1, False: 0 }", LocalOnly=true},
				new Setting {Name = "CreditHandler.ELBENEX.CardRegistrationUri", Value = "https://getmore.usatech.com/soap/ps", LocalOnly=true},
				new Setting {Name = "CreditHandler.ELBENEX.CardRegistrationWebsite", Value = "https://getmore.usatech.com", LocalOnly=true},
				new Setting {Name = "CreditHandler.ELBENEX.ECOMMERCE.Uri", Value = "https://ec.usatech.com:9443/soap/ec2"},
				new Setting {Name = "CreditHandler.ELBENEX.ECOMMERCE.Username", Value = "elbenex"},
				new Setting {Name = "CreditHandler.ELBENEX.ECOMMERCE.Password", Value = string.Empty},
				new Setting {Name = "CreditHandler.ELBENEX.ECOMMERCE.Token", Value = string.Empty},
				new Setting {Name = "CreditHandler.ELBENEX.ECOMMERCE.SerialNumber", Value = string.Empty},
				new Setting {Name = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Uri", Value = "https://ec.usatech.com:9443/soap/ec2"},
				new Setting {Name = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Username", Value = "elbenex"},
				new Setting {Name = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Password", Value = string.Empty},
				new Setting {Name = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.Token", Value = string.Empty},
				new Setting {Name = "CreditHandler.ELBENEX.CARDSWIPE_PROXIMITY.SerialNumber", Value = string.Empty},
				new Setting {Name = "Devices.BarcodeScanner", Value="Motorola", Choices="{ Motorola: 3, NewlandFM430: 2, JadakJE223: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.BarcodeScannerPlaySound", Value="True", Choices="{ True: 1, False: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.BillValidatorReader", Value = "None", Choices="{ AE281U5M: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.FingerprintScanner", Value = "None", Choices="{ DP4500: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.DP4500ComparisonThreshold", Value = "100000", LocalOnly=true},
				new Setting {Name = "Devices.MagneticStripeReader", Value = "IngenicoUC285", Choices="{ Dynascan: 4, HeartlandE3: 3, IngenicoUC285: 2, SecureMoir: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.UCBPort", Value = "COM1", LocalOnly=true},
				new Setting {Name = "Devices.RfidReader", Value = "None", Choices="{ PcProxPlus: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.CastlesTerminal", Value = "None", Choices="{ UPT1000: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Devices.UPT1000Port", Value = "COM1", LocalOnly=true},
				new Setting {Name = "Devices.SensorBoard", Value = "None", Choices="{ VE1015234: 1, None: 0 }", LocalOnly=true},
				new Setting {Name = "Name", Value = "DISCOVER" + DateTime.UtcNow.ToString("yyyyMMdd") + rnd.Next(9999).ToString(), LocalOnly=true},
				new Setting {Name = "Theme", Value = "Default", Choices="{ Default: 0, CastlesCoke: 1, MVR: 2, PPEVending: 3, TalveNo: 4 }", LocalOnly=true},
				new Setting {Name = "Password", Value = "8700", LocalOnly=false},
				new Setting {Name = "AdminPassword", Value = "1234", LocalOnly=false},
				new Setting {Name = "AgeRestriction.Category", Value = "None"},
				new Setting {Name = "AgeRestriction.Pin", Value = "4321"},
				new Setting {Name = "CameraSnapshotPath", Value = "."},
				new Setting {Name = "Session.Timeout", Value = "120"},
				new Setting {Name = "ScreenSaverTimeout", Value = "180"},
				new Setting {Name = "DisplayReceiptOptional", Value = "False"},
				new Setting {Name = "Middleware.MiddlewareUri", Value = "https://equipment-api.example", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUsername", Value = "<middleware-username>", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewarePassword", Value = "<middleware-password>", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareApiKey", Value = string.Empty, LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUpdateProducts", Value = "3600", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUpdatePromotions", Value = "3600", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUpdateLocation", Value = "3600", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareSendSales", Value = "120", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareSendCollections", Value = "120", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareSendHeartbeat", Value = "150", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareSendMessages", Value = "150", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUpdateBadges", Value = "3600", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareSendReloads", Value = "120", LocalOnly=true},
				new Setting {Name = "Middleware.MiddlewareUpdateBadges", Value = "3600", LocalOnly=true},
				new Setting {Name = "ShoppingCart.MaxAmount", Value = "0", LocalOnly=true},
				new Setting {Name = "ShoppingCart.MaxQuantity", Value = "0", LocalOnly=true},
				new Setting {Name = "TempLogInterval", Value = "15", LocalOnly=false},
				new Setting {Name = "TempMonitor.1.Areas", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.1.Offset", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.1.Max", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.1.Shutdown", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.2.Areas", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.2.Offset", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.2.Max", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.2.Shutdown", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.3.Areas", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.3.Offset", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.3.Max", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.3.Shutdown", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.4.Areas", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.4.Offset", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.4.Max", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.4.Shutdown", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.5.Areas", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.5.Offset", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.5.Max", Value = "", LocalOnly=false},
				new Setting {Name = "TempMonitor.5.Shutdown", Value = "", LocalOnly=false},
				new Setting {Name = "UdpMessage.SubnetAddress", Value = string.Empty},
				new Setting {Name = "Vengo.Uri", Value = string.Empty},
				new Setting {Name = "Vengo.OrgId", Value = string.Empty},
				new Setting {Name = "Vengo.AdUnitId", Value = string.Empty},
				new Setting {Name = "TieredPricing.TieredPricingFee", Value = "0"},
				new Setting {Name = "TieredPricing.TieredPricingType", Value="None", Choices="{ Fee: 2, Discount: 1, None: 0 }"}
			};
		}
	}
}
