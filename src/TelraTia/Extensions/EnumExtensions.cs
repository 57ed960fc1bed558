using System.Text;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Converts between enum-style ids (STAR_FLOWER) and asset names (StarFlower).
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Each underscore-separated word becomes capitalised and the words are joined:
        /// "EVERBLOOM_WOODS" gives "EverbloomWoods".
        /// </summary>
        public static string EnumToAssetName(this string enumName)
        {
            StringBuilder assetName = new StringBuilder(enumName.Length);

            foreach (string word in enumName.Split('_'))
            {
                if (word.Length > 0)
                {
                    assetName.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1).ToLowerInvariant());
                }
            }

            return assetName.ToString();
        }

        /// <summary>
        /// The reverse of EnumToAssetName: a new word starts at each capital that follows a lower-case
        /// letter or a digit. "StarFlower" gives "STAR_FLOWER".
        /// </summary>
        public static string AssetNameToEnum(this string assetName)
        {
            StringBuilder enumName = new StringBuilder(assetName.Length + 4);

            for (int i = 0; i < assetName.Length; ++i)
            {
                char c = assetName[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(assetName[i - 1]) || char.IsDigit(assetName[i - 1])))
                {
                    enumName.Append('_');
                }

                enumName.Append(char.ToUpperInvariant(c));
            }

            return enumName.ToString();
        }
    }
}
