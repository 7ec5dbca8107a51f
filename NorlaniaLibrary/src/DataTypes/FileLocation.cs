using System;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// Holds information about a storage location.
    /// </summary>
    public class FileLocation
    {
        /// <summary>
        /// Creates the String of the format: "Prefix:Path"
        /// </summary>
        public override String ToString()
        {
            // Local or network locations have an empty prefix, so the text is the bare path.
            return this.Medium.Prefix + this.Path;
        }

        public static FileLocation FromString(String str)
        {
            // Null gives a LocalOrNetwork location with an empty path.
            if (str == null) { return new FileLocation(); }
            FileLocation result = new FileLocation();
            result.Medium = FileMedium.FromLocationString(str);
            // Path is the text after the medium's prefix.
            result.Path = StringTools.RemoveStart(str, result.Medium.Prefix);
            return result;
        }

        /// <summary>
        /// Gets or sets the FileMedium of the current file this FileLocation points to.
        /// </summary>
        public FileMedium Medium { get; set; } = FileMedium.LocalOrNetwork;

        /// <summary>
        /// Gets or sets the Path (or identifier) the file has on the FileMedium.
        /// </summary>
        public String Path { get; set; } = "";
    }
}
