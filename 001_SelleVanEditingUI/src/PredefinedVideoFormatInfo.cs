/*
 * Supplies the country list used to pick a predefined video format. Each entry pairs a localized
 * country name with PAL or NTSC. The list is built on the first GetList call and cached in a
 * static field, so every later call returns that same ObservableCollection instance. Because that
 * collection is mutable and shared, an item one caller adds or removes is seen by every other
 * caller and by anything bound to it. Entries keep their written order, with the PAL countries
 * first and then the NTSC ones.
 */
using System.Collections.ObjectModel;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Apart from the cached list it holds no state, and no member clears that cache, so once built
    /// the list lasts for the rest of the process.
    /// </summary>
    public static class PredefinedVideoFormatInfo
    {
        #region Data Members

        /// <summary>
        /// Null until the first GetList call; afterwards it holds the one instance that every call
        /// returns. GetList is the only place that assigns it.
        /// </summary>
        private static ObservableCollection<CountryInfo> preDefinedVFormat;

        #endregion

        #region Public Members

        /// <summary>
        /// Returns the cached country list, creating it on first use. The country captions are read
        /// from Strings at the moment the list is built. They therefore reflect the resource
        /// culture in effect on that first call, and later culture changes do not rebuild the
        /// entries.
        /// </summary>
        public static ObservableCollection<CountryInfo> GetList()
        {
            // This null check makes the table get built once: the first call pays for creating
            // every entry, and each later call goes straight to the return.
            if (preDefinedVFormat == null)
            {
                // The collection initializer creates each CountryInfo and calls Add in the order
                // listed, so indices follow the written order. The field is assigned only after
                // every Add has run, so no CollectionChanged handler can observe the initial
                // entries. Every entry passes either SampleFormat.PAL or SampleFormat.NTSC; none
                // uses CustomFormat. To add a country, insert a CountryInfo here with its Strings
                // caption and format. Where it is placed decides where it appears in anything that
                // shows the collection in order.
                preDefinedVFormat = new ObservableCollection<CountryInfo>
                {
                    new CountryInfo(Strings.EditingUICountry_Saudi_Arabia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Bulgaria, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Czech_Republic, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Denmark, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Germany, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Greece, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Spain, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Finland, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_France, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Israel, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Hungary, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Iceland, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Italy, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Netherlands, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Norway, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Poland, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Brazil, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Romania, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Russia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Croatia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Slovakia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Albania, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Sweden, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Thailand, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Turkey, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Pakistan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Indonesia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Ukraine, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Belarus, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Slovenia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Estonia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Latvia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Lithuania, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Iran, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Viet_Nam, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Armenia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Azerbaijan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Macedonia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_South_Africa, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Georgia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Faeroe_Islands, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Malaysia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Kazakstan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Kenya, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Uzbekistan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Tatarstan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_India, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Iraq, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_China_Peoples_Republic, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Switzerland, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_United_Kingdom, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Belgium, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Portugal, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Serbia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Lithuania, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Brunei, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Egypt, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_China_Hong_Kong, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Austria, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Australia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Libya, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Singapore, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Luxembourg, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Algeria, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_China_Macau, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Liechtenstein, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_New_Zealand, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Morocco, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Ireland, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Monaco, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Tunisia, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Oman, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Yemen, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Syria, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Jordan, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Argentina, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Lebanon, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Zimbabwe, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Kuwait, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_U_A_E_, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Bahrain, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Paraguay, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Qatar, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_El_Salvador, SampleFormat.PAL),
                    new CountryInfo(Strings.EditingUICountry_Taiwan, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_United_States, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Japan, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Korea, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Mexico, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Canada, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Guatemala, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Costa_Rica, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Panama, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Dominican_Republic, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Jamaica, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Venezuela, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Colombia, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Belize, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Peru, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Trinidad, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Ecuador, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Philippines, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Chile, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Uruguay, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Bolivia, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Honduras, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Nicaragua, SampleFormat.NTSC),
                    new CountryInfo(Strings.EditingUICountry_Puerto_Rico, SampleFormat.NTSC)
                };
            }

            // Callers receive the live cached instance, not a copy, so code that edits the
            // collection changes what every later GetList call returns.
            return preDefinedVFormat;
        }

        #endregion
    }
}
