/*
 * Turns a numeric status index into tooltip text by looking it up in a fixed, ordered table of
 * resource strings, giving an empty string for negative indices.
 */
namespace VaultProvider
{
    internal sealed class StatusTooltipProvider
    {
        /// <summary>
        /// Private so this class, which has only static members, cannot be instantiated.
        /// </summary>
        private StatusTooltipProvider()
        { }

        /// <summary>
        /// The array position is the key: index 0 yields the available-and-latest text and index 13
        /// the error text, so entries must keep their order.
        /// </summary>
        internal static string GetTooltip(int aIndex)
        {
            // A negative value such as -1 skips the lookup and falls through to the empty string.
            if (aIndex >= 0)
                return StatusTooltips[aIndex];

            return string.Empty;
        }

        // Define all text corresponding to different StatusProvider.ViewIcons enumerations.
        // if new status is defined in StatusProvider.ViewIcons then corresponding text should be added here
        private static string[] StatusTooltips = new string[]
        {
            Properties.Resources.IdAvailable_LocalIsLatest,
            Properties.Resources.IdAvailable_LocalIsNewer,            
            Properties.Resources.IdAvailable_LocalIsOlder,
            Properties.Resources.IdCheckedOutToMe_NoLocalCopy,
            Properties.Resources.IdCheckedOutToMe_LocalIsLatest,
            Properties.Resources.IdCheckedOutToMe_LocalIsNewer,
            Properties.Resources.IdCheckedOutToMe_LocalIsOlder,
            Properties.Resources.IdCheckedOutBySomeone_NoLocalCopy,
            Properties.Resources.IdCheckedOutBySomeone_LocalIsLatest,
            Properties.Resources.IdCheckedOutBySomeone_LocalIsNewer,
            Properties.Resources.IdCheckedOutBySomeone_LocalIsOlder,
            Properties.Resources.IdFileNotInVault,
            Properties.Resources.IdAvailable_FileNotOnDisk,
            Properties.Resources.IdError,
        };
    }
}
