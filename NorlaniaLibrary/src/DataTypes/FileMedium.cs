using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Norlania.Library.Properties;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// Represents the medium of a file (local/network, sharepoint, etc.)
    /// </summary>
    public class FileMedium
    {
        // This private constructor ensures the only FileMediumsPossible are the ones listed below.
        private FileMedium() { }

        /// <summary>
        /// Gets the name of the file medium.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the prefix of the file medium. The prefix can be used to determine which medium is used for a desired file.
        /// </summary>
        public String Prefix { get; private set; }

        /// <summary>
        /// Gets an icon that represents the file medium.
        /// </summary>
        public Image Icon { get; private set; }

        /// <summary>
        /// Indicates a Local or Network filemedium. This medium is also the default medium.
        /// </summary>
        public static readonly FileMedium LocalOrNetwork = new FileMedium { Name = "lokaal/netwerk", Prefix = "", Icon = Resources.WindowsExplorer }; // real links are from c: to z:

        /// <summary>
        /// Indicates a SharePoint filemedium.
        /// </summary>
        public static FileMedium Sharepoint = new FileMedium { Name = "SharePoint", Prefix = "sharepoint:", Icon = Resources.MicrosoftSharepoint };

        /// <summary>
        /// Indicates all file mediums there are.
        /// </summary>
        public static IEnumerable<FileMedium> All()
        {
            // FromString takes the first match in this order; FromLocationString reorders by
            // prefix length.
            yield return LocalOrNetwork;
            yield return Sharepoint;
        }

        /// <summary>
        /// Creates the medium's name.
        /// </summary>
        public override String ToString()
        {
            // Returns Name, which is what FromString matches against.
            return this.Name;
        }


        /// <summary>
        /// Gets the FileMedium that has a certain name. The name should be the same as the name that can be created with FileMedium.ToString()
        /// </summary>
        /// <param name="str">The name that a valid FileMedium would have.</param>
        /// <returns>The FileMedium associated with the given name, or LocalOrNetwork if the given name does not match any valid FileMediums.</returns>
        public static FileMedium FromString(String str)
        {
            // Matches Name, not Prefix. Null or unknown names give LocalOrNetwork.
            return All().FirstOrDefault(medium => medium.Name == str) ?? LocalOrNetwork;
        }

        /// <summary>
        /// Gets a FileMedium based on the prefix given. FileMedium.LocalOrNetwork is the default and is the one chosen when no prefix is provided.
        /// </summary>
        /// <param name="str">The location that describes the file's on-disk whereabouts. Format: "prefix:location"</param>
        /// <returns>The FileMedium associated with the given storage location, or LocalOrNetwork if no prefix is given.</returns>
        public static FileMedium FromLocationString(String str)
        {
            // Longest prefix first, so LocalOrNetwork's empty prefix, which every string starts
            // with, is chosen only when no other prefix matches, and First always finds a match.
            // StartsWith is case-sensitive, so "SharePoint:x" resolves to LocalOrNetwork. A null
            // str throws NullReferenceException.
            return All().OrderByDescending(medium => medium.Prefix.Length).First(medium => str.StartsWith(medium.Prefix));
        }
    }
}
