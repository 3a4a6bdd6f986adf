/*
 * Builds a fixed, in-memory table that maps product codes to ProductConsts records, each holding a
 * display name, main executable, legacy licence file, registry subkey, licence requirement,
 * installation folder, installer upgrade code and installer name base. The static constructor
 * fills the table once, before the first call to Get or GetAll, and no member of the class writes
 * to it after that. Get answers single lookups and throws for codes that have no entry. GetAll
 * hands out every record for callers that scan or filter the whole set. Both methods read the one
 * private dictionary, which is all the state the class has.
 */
using System;
using System.Collections.Generic;

using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Being static, the class has one table per application domain, and the runtime runs the type
    /// initializer before either method is first used. If the initializer throws, that first access
    /// fails with a TypeInitializationException, and so does every later access to the class in the
    /// same domain.
    /// </summary>
    public static class ProductConstsDictionary
    {
        /// <summary>
        /// Keyed by product code. Each value's CyvizaProductCode property repeats its key, because
        /// every block in the constructor sets both from the same variable c. Only the static
        /// constructor adds entries, and nothing removes them.
        /// </summary>
        private static Dictionary<CyvizaProductCode, ProductConsts> _dict;

        /// <summary>
        /// Returns the record registered for the code. Any code with no block in the constructor
        /// throws: an integer cast to CyvizaProductCode that names no member, or a member that was
        /// never added. CyvizaProductCode.Unknown does have an entry, so Get(Unknown) returns the
        /// record whose ProductName is "Unbekannt" instead of reaching the throw.
        /// </summary>
        public static ProductConsts Get(CyvizaProductCode productCode)
        {
            // Checking ContainsKey first means a missing code surfaces as an ArgumentException
            // that names the parameter, not as the KeyNotFoundException the dictionary indexer
            // would raise.
            if (!_dict.ContainsKey(productCode))
            {
                // The German message means "unknown product code". The interpolated enum value
                // prints as its member name, or as its bare number when the value matches no
                // member.
                throw new ArgumentException($"Unbekannter Produkt-Code: {productCode}", nameof(productCode));
            }

            // The indexer cannot fail here: the key was just confirmed, and no code path removes
            // entries.
            return _dict[productCode];
        }

        /// <summary>
        /// Includes every registered record, so the result also contains Unknown and the unlicenced
        /// entries with empty executable and installer names. Callers that want only installable or
        /// licensed products have to filter on fields such as LicenceRequirement or MsiNameBase
        /// themselves.
        /// </summary>
        public static IEnumerable<ProductConsts> GetAll()
        {
            // Returns the dictionary's live Values collection, not a snapshot. Because the table
            // does not change after construction, repeated enumerations see the same records.
            // Dictionary does not promise any enumeration order, so callers should not count on
            // the alphabetical grouping used in the constructor.
            return _dict.Values;
        }

        /// <summary>
        /// Registers each product with one Add call. Add throws ArgumentException on a repeated
        /// key, so three mistakes all abort type initialization and make the class unusable:
        /// registering a code twice, forgetting to reassign c before a block, or passing a
        /// malformed string to Guid.Parse. The object initializers set only the listed properties,
        /// and any property a block leaves out keeps whatever default ProductConsts gives it.
        /// MsiUpgradeCode is the property most often left out.
        /// </summary>
        static ProductConstsDictionary()
        {
            // Each block below first assigns c and then uses it both as the dictionary key and as
            // the CyvizaProductCode property, which keeps the key and the record's own code
            // identical.
            _dict = new Dictionary<CyvizaProductCode, ProductConsts>();

            /* C */

            var c = CyvizaProductCode.ControlCenter;
            // The first seven registrations, ControlCenter through Basiskomponenten, are
            // Unlicenced and have an empty LegacyLicenceFileName. Every registration from BAUKONTO
            // onward is LicenceRequired and names a .dll licence file. ControlCenter is the only
            // unlicenced entry that also names a main executable.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "ControlCenter",
                MainExecutable = "CyvizaControlCenter.exe",
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = "Cyviza ControlCenter",
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = "ControlCenter",
                MsiUpgradeCode = Guid.Parse("{76a57092-e560-4ea6-949e-706c40177fdb}"),
                MsiNameBase = "ControlCenter",
            });

            // Where InstallationFolderName comes from c.ToString(), the folder equals the enum
            // member's name, here "Intl1045". Renaming that member therefore changes the folder
            // name with it.
            c = CyvizaProductCode.Intl1045;
            // MainExecutable, RegistrySubKeyName and MsiNameBase are empty strings, and no upgrade
            // code is set. Code that builds file paths, registry paths or installer names from
            // this record has to cope with those empty values.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CyvizaIntl1045",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = string.Empty,
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = c.ToString(),
                MsiNameBase = string.Empty,
            });

            c = CyvizaProductCode.Intl1046;
            // Same shape as the entry above. ProductName carries a prefix in front of the member
            // name, while the Intl2057 entry below does not, so ProductName cannot be rebuilt from
            // the code alone.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CyvizaIntl1046",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = string.Empty,
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = c.ToString(),
                MsiNameBase = string.Empty,
            });

            c = CyvizaProductCode.Intl2057;
            // Folder "Intl2057" comes from the member name. As with the other Intl entries, there
            // is no executable, registry subkey or installer name.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Intl2057",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = string.Empty,
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = c.ToString(),
                MsiNameBase = string.Empty,
            });

            c = CyvizaProductCode.Netzwerksetup;
            // Another entry with no executable, registry subkey or installer name. Only its
            // ProductName and its member-derived folder "Netzwerksetup" carry information.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Netzwerksetup",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = string.Empty,
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = c.ToString(),
                MsiNameBase = string.Empty,
            });

            c = CyvizaProductCode.Unknown;
            // Registering Unknown lets lookups with that code succeed. The record pairs the German
            // ProductName "Unbekannt" with the folder "Unknown" taken from the member name, and is
            // otherwise empty apart from its Unlicenced requirement.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Unbekannt",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = string.Empty,
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = c.ToString(),
                MsiNameBase = string.Empty,
            });

            c = CyvizaProductCode.Basiskomponenten;
            // Has a registry subkey, folder and upgrade code but an empty MainExecutable. Code
            // that launches a product's executable needs to skip this entry.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Basiskomponenten",
                MainExecutable = string.Empty,
                LegacyLicenceFileName = string.Empty,
                RegistrySubKeyName = "Cyviza Basiskomponenten",
                LicenceRequirement = LicenceRequirement.Unlicenced,
                InstallationFolderName = "Basiskomponenten",
                MsiUpgradeCode = Guid.Parse("{d8ef64b9-2d9a-4432-8000-a3b5dbce3b3d}"),
                MsiNameBase = "Basiskomponenten",
            });

            c = CyvizaProductCode.BAUKONTO;
            // MainExecutable and LegacyLicenceFileName are lowercase here, while ProductName and
            // MsiNameBase are uppercase. The strings are stored exactly as written, so any
            // case-sensitive comparison against them will see that difference.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "BAUKONTO",
                MainExecutable = "baukonto.exe",
                LegacyLicenceFileName = "baukonto.dll",
                RegistrySubKeyName = "Cyviza BAUKONTO",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "BAUKONTO",
            });

            c = CyvizaProductCode.BGRUND;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "BGRUND",
                MainExecutable = "BGRUND.exe",
                LegacyLicenceFileName = "BGRUND.dll",
                RegistrySubKeyName = "Cyviza BGRUND",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "BGRUND",
            });

            c = CyvizaProductCode.CADEX;
            // Entries that carry an upgrade code spell out their folder as a literal, here "Cadex"
            // in mixed case. Those folders stay fixed even if the enum member is renamed.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CADEX",
                MainExecutable = "CADEX.exe",
                LegacyLicenceFileName = "CADEX.dll",
                RegistrySubKeyName = "Cyviza CADEX",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Cadex",
                MsiUpgradeCode = Guid.Parse("{34896d26-e263-4f2b-ac2a-88344d97509b}"),
                MsiNameBase = "CADEX",
            });

            c = CyvizaProductCode.CONNET;
            // ProductName "CON-NET" contains a hyphen that an enum member name cannot hold, while
            // the executable, licence file, folder and MsiNameBase use the unhyphenated spelling.
            // So ProductName cannot serve as a lookup key back to the code.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CON-NET",
                MainExecutable = "CONNET.exe",
                LegacyLicenceFileName = "CONNET.dll",
                RegistrySubKeyName = "Cyviza CON-NET",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Connet",
                MsiUpgradeCode = Guid.Parse("{9744218b-2579-4b5e-a3a3-4ab31d05b377}"),
                MsiNameBase = "CONNET",
            });

            c = CyvizaProductCode.CROPLAN;
            // ProductName and MsiNameBase use the longer spelling "CROSSPLAN", while the
            // executable, licence file, registry subkey and member-derived folder use "CROPLAN".
            // No upgrade code is set.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CROSSPLAN",
                MainExecutable = "CROPLAN.exe",
                LegacyLicenceFileName = "CROPLAN.dll",
                RegistrySubKeyName = "Cyviza CROPLAN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "CROSSPLAN",
            });

            c = CyvizaProductCode.CROPLOT;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CROSSPLOT",
                MainExecutable = "CROPLOT.exe",
                LegacyLicenceFileName = "CROPLOT.dll",
                RegistrySubKeyName = "Cyviza CROPLOT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Croplot",
                MsiUpgradeCode = Guid.Parse("{3b696fb7-18f4-4bac-a4cd-836b120a4f64}"),
                MsiNameBase = "CROPLOT",
            });

            c = CyvizaProductCode.CROSS;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CROSS",
                MainExecutable = "CROSS.exe",
                LegacyLicenceFileName = "CROSS.dll",
                RegistrySubKeyName = "Cyviza CROSS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Cross",
                MsiUpgradeCode = Guid.Parse("{b66fd960-266f-428b-9411-91ac45e4fc58}"),
                MsiNameBase = "CROSS",
            });

            c = CyvizaProductCode.CROSSDESIGN;
            // Same split as the CROPLAN entry: the executable and licence file are shortened to
            // "CROSSDES", while ProductName, registry subkey, MsiNameBase and the folder from the
            // member name use the full "CROSSDESIGN".
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "CROSSDESIGN",
                MainExecutable = "CROSSDES.exe",
                LegacyLicenceFileName = "CROSSDES.dll",
                RegistrySubKeyName = "Cyviza CROSSDESIGN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "CROSSDESIGN",
            });

            /* E */

            c = CyvizaProductCode.ELLING;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "ELLING",
                MainExecutable = "ELLING.exe",
                LegacyLicenceFileName = "ELLING.dll",
                RegistrySubKeyName = "Cyviza ELLING",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "ELLING",
            });

            /* F */

            c = CyvizaProductCode.FLUPLAN;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "FLUSSPLAN",
                MainExecutable = "FLUPLAN.exe",
                LegacyLicenceFileName = "FLUPLAN.dll",
                RegistrySubKeyName = "Cyviza FLUPLAN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "FLUSSPLAN",
            });

            c = CyvizaProductCode.FLUPLOT;
            // The registry subkey follows ProductName ("FLUSSPLOT"), whereas in the FLUPLAN entry
            // above it follows the short code ("FLUPLAN"). The subkey therefore has to be read
            // from the record and cannot be derived from either name.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "FLUSSPLOT",
                MainExecutable = "FLUPLOT.exe",
                LegacyLicenceFileName = "FLUPLOT.dll",
                RegistrySubKeyName = "Cyviza FLUSSPLOT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Fluplot",
                MsiUpgradeCode = Guid.Parse("{8842ae8f-f801-4509-ba5d-e373e1b17538}"),
                MsiNameBase = "FLUPLOT",
            });

            c = CyvizaProductCode.FLUSS;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "FLUSS",
                MainExecutable = "FLUSS.exe",
                LegacyLicenceFileName = "FLUSS.dll",
                RegistrySubKeyName = "Cyviza FLUSS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Fluss",
                MsiUpgradeCode = Guid.Parse("{58d3786a-9655-4329-b530-dd893da08f26}"),
                MsiNameBase = "FLUSS",
            });

            c = CyvizaProductCode.FRACHT;
            // This upgrade code is written in uppercase hex, others in lowercase. Guid.Parse
            // accepts either case with or without braces, and Guid.ToString() emits lowercase, so
            // the literal's case has no effect on comparisons between Guid values.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "FRACHT",
                MainExecutable = "FRACHT.exe",
                LegacyLicenceFileName = "FRACHT.dll",
                RegistrySubKeyName = "Cyviza FRACHT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Fracht",
                MsiUpgradeCode = Guid.Parse("{012E6CC5-6553-47D1-97EE-ABB59800C288}"),
                MsiNameBase = "FRACHT",
            });

            /* G */

            c = CyvizaProductCode.GAS;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "GAS",
                MainExecutable = "GAS.exe",
                LegacyLicenceFileName = "GAS.dll",
                RegistrySubKeyName = "Cyviza GAS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "GAS",
            });

            c = CyvizaProductCode.GASPLAN;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "GASPLAN",
                MainExecutable = "GASPLAN.exe",
                LegacyLicenceFileName = "GASPLAN.dll",
                RegistrySubKeyName = "Cyviza GASPLAN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "GASPLAN",
            });

            c = CyvizaProductCode.GRAPS;
            // The folder is the literal "GraPS". c.ToString() would have produced "GRAPS", so this
            // is one of the places where the literal and the member name differ only in case.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "GraPS",
                MainExecutable = "GraPS.exe",
                LegacyLicenceFileName = "GraPS.dll",
                RegistrySubKeyName = "Cyviza GraPS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "GraPS",
                MsiUpgradeCode = Guid.Parse("{D2622A77-03A6-42DA-8BC3-588B4205FA7B}"),
                MsiNameBase = "GraPS",
            });

            c = CyvizaProductCode.GRUND_EW;
            // The enum member is GRUND_EW, but every string uses "GRUND-EW". The folder literal
            // therefore cannot be swapped for c.ToString(), which would return "GRUND_EW".
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "GRUND-EW",
                MainExecutable = "GRUND-EW.exe",
                LegacyLicenceFileName = "GRUND-EW.dll",
                RegistrySubKeyName = "Cyviza GRUND-EW",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "GRUND-EW",
                MsiUpgradeCode = Guid.Parse("{37286e26-177b-4e95-becf-95a324a89ba0}"),
                MsiNameBase = "GRUND-EW",
            });

            /* H */

            c = CyvizaProductCode.HOAI09;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HOAI09",
                MainExecutable = "HOAI09.exe",
                LegacyLicenceFileName = "HOAI09.dll",
                RegistrySubKeyName = "Cyviza HOAI09",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "HOAI09",
                MsiUpgradeCode = Guid.Parse("{E2CD9BA5-C60A-4E4E-8724-6EFC93B610C9}"),
                MsiNameBase = "HOAI09",
            });

            c = CyvizaProductCode.HOAI13;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HOAI13",
                MainExecutable = "HOAI13.exe",
                LegacyLicenceFileName = "HOAI13.dll",
                RegistrySubKeyName = "Cyviza HOAI13",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "HOAI13",
                MsiUpgradeCode = Guid.Parse("{29EDEEA8-BEF8-42F4-8767-9085966F104E}"),
                MsiNameBase = "HOAI13",
            });

            c = CyvizaProductCode.HOAIHOCH;
            // HOAIHOCH and the following HOAITIEF entry share MainExecutable,
            // LegacyLicenceFileName and RegistrySubKeyName, and differ only in ProductName, folder
            // and MsiNameBase. A search over GetAll by executable or registry subkey matches both
            // records.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HOAIHOCH",
                MainExecutable = "HOAI.exe",
                LegacyLicenceFileName = "HOAI.dll",
                RegistrySubKeyName = "Cyviza HOAI",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "HOAIHOCH",
            });

            c = CyvizaProductCode.HOAITIEF;
            // Identical to HOAIHOCH apart from the name, the member-derived folder "HOAITIEF" and
            // the MsiNameBase.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HOAITIEF",
                MainExecutable = "HOAI.exe",
                LegacyLicenceFileName = "HOAI.dll",
                RegistrySubKeyName = "Cyviza HOAI",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "HOAITIEF",
            });

            c = CyvizaProductCode.HYDRA;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HYDRA",
                MainExecutable = "HYDRA.exe",
                LegacyLicenceFileName = "HYDRA.dll",
                RegistrySubKeyName = "Cyviza HYDRA",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "HYDRA",
            });

            c = CyvizaProductCode.HYKAS;
            // The folder is the literal "Hykas". The HYKAS_Schweiz entry below reuses this entry's
            // executable, licence file and registry subkey.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HYKAS",
                MainExecutable = "HYKAS.exe",
                LegacyLicenceFileName = "HYKAS.dll",
                RegistrySubKeyName = "Cyviza HYKAS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Hykas",
                MsiUpgradeCode = Guid.Parse("{7b014b84-5b10-40a6-b02d-373d1e68e321}"),
                MsiNameBase = "HYKAS",
            });

            c = CyvizaProductCode.HYKAS_2D;
            // The enum member uses an underscore and the strings a hyphen, so the folder
            // "HYKAS-2D" is spelled out rather than taken from c.ToString().
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HYKAS-2D",
                MainExecutable = "HYKAS-2D.exe",
                LegacyLicenceFileName = "HYKAS-2D.dll",
                RegistrySubKeyName = "Cyviza HYKAS-2D",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "HYKAS-2D",
                MsiUpgradeCode = Guid.Parse("{4df82cd5-483f-40a8-9491-a01c2e100561}"),
                MsiNameBase = "HYKAS-2D",
            });

            c = CyvizaProductCode.HYKAS_Schweiz;
            // Shares MainExecutable, LegacyLicenceFileName, RegistrySubKeyName and even
            // MsiNameBase "HYKAS" with the HYKAS entry. The folder, from the member name, is
            // "HYKAS_Schweiz" instead of "Hykas". So MsiNameBase is not unique across records
            // either.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "HYKAS_Schweiz",
                MainExecutable = "HYKAS.exe",
                LegacyLicenceFileName = "HYKAS.dll",
                RegistrySubKeyName = "Cyviza HYKAS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "HYKAS",
            });

            /* I */

            c = CyvizaProductCode.IMMISSION;
            // IMMISSION is the only entry that both sets an upgrade code and takes its folder from
            // c.ToString(); every other entry with an upgrade code spells its folder out. Renaming
            // the member would move this folder.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "IMMISSION",
                MainExecutable = "immission.exe",
                LegacyLicenceFileName = "immission.dll",
                RegistrySubKeyName = "Cyviza IMMISSION",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiUpgradeCode = Guid.Parse("{9bae50c7-73ec-4a39-8fd2-a7bb420e36c5}"),
                MsiNameBase = "IMMISSION",
            });

            /* K */

            c = CyvizaProductCode.KADIGI;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KADIGI",
                MainExecutable = "KADIGI.exe",
                LegacyLicenceFileName = "KADIGI.dll",
                RegistrySubKeyName = "Cyviza KADIGI",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KADIGI",
            });

            c = CyvizaProductCode.KANAL;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KANAL",
                MainExecutable = "KANAL.exe",
                LegacyLicenceFileName = "KANAL.dll",
                RegistrySubKeyName = "Cyviza KANAL",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KANAL",
            });

            c = CyvizaProductCode.KANALDES;
            // ProductName and MsiNameBase expand to "KANALDESIGN", while the executable, licence
            // file, registry subkey and member-derived folder all keep the short "KANALDES".
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KANALDESIGN",
                MainExecutable = "KANALDES.exe",
                LegacyLicenceFileName = "KANALDES.dll",
                RegistrySubKeyName = "Cyviza KANALDES",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KANALDESIGN",
            });

            c = CyvizaProductCode.KANALGRA;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KANALGRAPH",
                MainExecutable = "KANALGRA.exe",
                LegacyLicenceFileName = "KANALGRA.dll",
                RegistrySubKeyName = "Cyviza KANALGRA",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KANALGRAPH",
            });

            c = CyvizaProductCode.KANALPLA;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KANALPLAN",
                MainExecutable = "KANALPLA.exe",
                LegacyLicenceFileName = "KANALPLA.dll",
                RegistrySubKeyName = "Cyviza KANALPLA",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KANALPLAN",
            });

            c = CyvizaProductCode.KAPLO3;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KAPLO3",
                MainExecutable = "KAPLO3.exe",
                LegacyLicenceFileName = "KAPLO3.dll",
                RegistrySubKeyName = "Cyviza KAPLO3",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KAPLO3",
            });

            c = CyvizaProductCode.KAPLOT;
            // Here the registry subkey, folder and MsiNameBase all follow the long name
            // "KANALPLOT", and only the executable and licence file keep the short "KAPLOT". The
            // mix of spellings varies from entry to entry.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KANALPLOT",
                MainExecutable = "KAPLOT.exe",
                LegacyLicenceFileName = "KAPLOT.dll",
                RegistrySubKeyName = "Cyviza KANALPLOT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "KANALPLOT",
                MsiUpgradeCode = Guid.Parse("{96e01460-1c14-4bc8-af5f-df3c49edb78a}"),
                MsiNameBase = "KANALPLOT",
            });

            c = CyvizaProductCode.KAREL;
            // The folder literal "KAREL" happens to equal c.ToString(), but because it is a
            // literal it will not follow a rename of the enum member.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KAREL",
                MainExecutable = "KAREL.exe",
                LegacyLicenceFileName = "KAREL.dll",
                RegistrySubKeyName = "Cyviza KAREL",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "KAREL",
                MsiUpgradeCode = Guid.Parse("{8A61E118-5CB1-415B-926A-65E3B11C234D}"),
                MsiNameBase = "KAREL",
            });

            c = CyvizaProductCode.KARELKOM;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KARELKOM",
                MainExecutable = "KARELKOM.exe",
                LegacyLicenceFileName = "KARELKOM.dll",
                RegistrySubKeyName = "Cyviza KARELKOM",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KARELKOM",
            });

            c = CyvizaProductCode.KARELPLA;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KARELPLAN",
                MainExecutable = "KARELPLA.exe",
                LegacyLicenceFileName = "KARELPLA.dll",
                RegistrySubKeyName = "Cyviza KARELPLA",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KARELPLAN",
            });

            c = CyvizaProductCode.KSCHWEIZ;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "KSCHWEIZ",
                MainExecutable = "KSCHWEIZ.exe",
                LegacyLicenceFileName = "KSCHWEIZ.dll",
                RegistrySubKeyName = "Cyviza KSCHWEIZ",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "KSCHWEIZ",
            });

            /* L */
            c = CyvizaProductCode.LISYTRAN;
            // The enum member LISYTRAN is shortened, while ProductName, registry subkey, folder
            // and MsiNameBase use the mixed-case "LisyTrans".
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "LisyTrans",
                MainExecutable = "LISYTRAN.exe",
                LegacyLicenceFileName = "LISYTRAN.dll",
                RegistrySubKeyName = "Cyviza LisyTrans",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "LisyTrans",
                MsiUpgradeCode = Guid.Parse("{231E8C5A-EEB6-46DA-9A39-B394AD22CB83}"),
                MsiNameBase = "LisyTrans",
            });

            c = CyvizaProductCode.LUNA;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "LUNA",
                MainExecutable = "LUNA.exe",
                LegacyLicenceFileName = "LUNA.dll",
                RegistrySubKeyName = "Cyviza LUNA",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "LUNA",
                MsiUpgradeCode = Guid.Parse("{2517A53B-3E01-45CC-BC45-64DEDE5B89E5}"),
                MsiNameBase = "LUNA",
            });

            c = CyvizaProductCode.LV;
            // ProductName, registry subkey and folder all use "Ausschreibung", while the
            // executable, licence file and MsiNameBase use "LV". Installer names and display names
            // can therefore differ completely.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Ausschreibung",
                MainExecutable = "LV.exe",
                LegacyLicenceFileName = "LV.dll",
                RegistrySubKeyName = "Cyviza Ausschreibung",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Ausschreibung",
                MsiUpgradeCode = Guid.Parse("{349D88B2-A9E0-44CE-A355-4ABCCA273F3A}"),
                MsiNameBase = "LV",
            });

            c = CyvizaProductCode.LWAFLUT;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "LWAFLUT",
                MainExecutable = "LWAFLUT.exe",
                LegacyLicenceFileName = "LWAFLUT.dll",
                RegistrySubKeyName = "Cyviza LWAFLUT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "LWAFLUT",
            });

            /* M */

            c = CyvizaProductCode.MASSEN;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "MASSEN",
                MainExecutable = "MASSEN.exe",
                LegacyLicenceFileName = "MASSEN.dll",
                RegistrySubKeyName = "Cyviza MASSEN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Massen",
                MsiUpgradeCode = Guid.Parse("{2222CEA1-9C5E-4B42-BAA3-28B81516572C}"),
                MsiNameBase = "MASSEN",
            });

            c = CyvizaProductCode.MENKOS;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "MENKOS",
                MainExecutable = "MENKOS.exe",
                LegacyLicenceFileName = "MENKOS.dll",
                RegistrySubKeyName = "Cyviza MENKOS",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Menkos",
                MsiUpgradeCode = Guid.Parse("{10D69F00-AB5D-4E2C-BA50-4FF8768993AF}"),
                MsiNameBase = "MENKOS",
            });

            /* N */

            c = CyvizaProductCode.NIVELL;
            // The registry subkey "Cyviza NIVPLOT" matches neither ProductName nor the executable
            // name. Code that reads this product's registry data must take the subkey from the
            // record.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "NIVELL",
                MainExecutable = "NIVELL.exe",
                LegacyLicenceFileName = "NIVELL.dll",
                RegistrySubKeyName = "Cyviza NIVPLOT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Nivell",
                MsiUpgradeCode = Guid.Parse("{C62659BC-4F37-481D-9C00-FCB6CED98132}"),
                MsiNameBase = "NIVELL",
            });

            /* P */

            c = CyvizaProductCode.PROJEKT;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "PROJEKT",
                MainExecutable = "PROJEKT.exe",
                LegacyLicenceFileName = "PROJEKT.dll",
                RegistrySubKeyName = "Cyviza PROJEKT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Projekt",
                MsiUpgradeCode = Guid.Parse("{492638FD-7EC8-4AE6-AFA4-EA7914B1E51C}"),
                MsiNameBase = "PROJEKT",
            });

            /* R */

            c = CyvizaProductCode.REBECK;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "REBECK",
                MainExecutable = "REBECK.exe",
                LegacyLicenceFileName = "REBECK.dll",
                RegistrySubKeyName = "Cyviza REBECK",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Rebeck",
                MsiUpgradeCode = Guid.Parse("{19403363-f062-45cc-a61e-a8813eb3f536}"),
                MsiNameBase = "REBECK",
            });

            c = CyvizaProductCode.REBECKLZ;
            // Five spellings meet in this one record: the member REBECKLZ, ProductName
            // "REBECK-LZ", the "REBECKLZ" files, the registry subkey and MsiNameBase with
            // "REBECK_LZ", and the folder "Rebeck_LZ". Each field has to be used as stored.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "REBECK-LZ",
                MainExecutable = "REBECKLZ.exe",
                LegacyLicenceFileName = "REBECKLZ.dll",
                RegistrySubKeyName = "Cyviza REBECK_LZ",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Rebeck_LZ",
                MsiUpgradeCode = Guid.Parse("{59E5A2EF-0AE3-4A15-9C27-F03EB3991D33}"),
                MsiNameBase = "REBECK_LZ",
            });

            c = CyvizaProductCode.REGEN;
            // ProductName and folder are mixed-case "Regen", while MsiNameBase is uppercase
            // "REGEN".
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "Regen",
                MainExecutable = "Regen.exe",
                LegacyLicenceFileName = "Regen.dll",
                RegistrySubKeyName = "Cyviza Regen",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Regen",
                MsiUpgradeCode = Guid.Parse("{F2267ADE-56C1-4FA4-BF6B-DC31F42B2D47}"),
                MsiNameBase = "REGEN",
            });

            c = CyvizaProductCode.RS138;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "RS138",
                MainExecutable = "RS138.exe",
                LegacyLicenceFileName = "RS138.dll",
                RegistrySubKeyName = "Cyviza RS138",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "RS138",
                MsiUpgradeCode = Guid.Parse("{75d10c79-90e5-4265-ba02-78c94d31eb2d}"),
                MsiNameBase = "RS138",
            });

            c = CyvizaProductCode.RS138_LZ;
            // Shares the executable, licence file and registry subkey with the RS138 entry above.
            // Its folder comes from the member name, "RS138_LZ", while ProductName and MsiNameBase
            // use "RS138-LZ". No upgrade code is set.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "RS138-LZ",
                MainExecutable = "RS138.exe",
                LegacyLicenceFileName = "RS138.dll",
                RegistrySubKeyName = "Cyviza RS138",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "RS138-LZ",
            });

            c = CyvizaProductCode.RS153;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "RS153",
                MainExecutable = "RS153.exe",
                LegacyLicenceFileName = "RS153.dll",
                RegistrySubKeyName = "Cyviza RS153",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "RS153",
                MsiUpgradeCode = Guid.Parse("{4EF65C9F-CDA8-4582-8CAB-C079E0B3AB56}"),
                MsiNameBase = "RS153",
            });

            c = CyvizaProductCode.RUE;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "RUE",
                MainExecutable = "RUE.exe",
                LegacyLicenceFileName = "RUE.dll",
                RegistrySubKeyName = "Cyviza RUE",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Rue",
                MsiUpgradeCode = Guid.Parse("{84550752-9019-4BD2-BF42-B373E7BD99E1}"),
                MsiNameBase = "RUE",
            });

            /* S */

            c = CyvizaProductCode.SUMLIN;
            // A plain entry in which the folder, ProductName, MsiNameBase and file stems all read
            // "SUMLIN"; no upgrade code is set.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "SUMLIN",
                MainExecutable = "SUMLIN.exe",
                LegacyLicenceFileName = "SUMLIN.dll",
                RegistrySubKeyName = "Cyviza SUMLIN",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "SUMLIN",
            });

            /* U */

            c = CyvizaProductCode.UNITHYDROGRAPH;
            // The executable and licence file use the full "UNITHYDROGRAPH" rather than a
            // shortened stem, and the folder comes from the member name.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "UNITHYDROGRAPH",
                MainExecutable = "UNITHYDROGRAPH.exe",
                LegacyLicenceFileName = "UNITHYDROGRAPH.dll",
                RegistrySubKeyName = "Cyviza UNITHYDROGRAPH",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = c.ToString(),
                MsiNameBase = "UNITHYDROGRAPH",
            });

            /* W */

            c = CyvizaProductCode.WERT;
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "WERT",
                MainExecutable = "WERT.exe",
                LegacyLicenceFileName = "WERT.dll",
                RegistrySubKeyName = "Cyviza WERT",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Wert",
                MsiUpgradeCode = Guid.Parse("{D9D5AB2E-DB36-4739-BAE1-89653CBF50BA}"),
                MsiNameBase = "WERT",
            });

            c = CyvizaProductCode.WERTWASS;
            // Last registration. Its registry subkey ends in "WERTWASSER", which is longer than
            // ProductName, another case where the subkey cannot be derived. Once the constructor
            // returns, the table is complete and is only read from then on.
            _dict.Add(c, new ProductConsts {
                CyvizaProductCode = c,
                ProductName = "WERTWASS",
                MainExecutable = "WERTWASS.exe",
                LegacyLicenceFileName = "WERTWASS.dll",
                RegistrySubKeyName = "Cyviza WERTWASSER",
                LicenceRequirement = LicenceRequirement.LicenceRequired,
                InstallationFolderName = "Wertwass",
                MsiUpgradeCode = Guid.Parse("{5E68A9BE-83EE-4B86-BD97-1450DAB7AB97}"),
                MsiNameBase = "WERTWASS",
            });
        }
    }
}
