namespace AppFrameWork
{
    /// <summary>
    /// The magnetic cover type of the current project, read from its ESDF.
    /// </summary>
    public static class MagneticCoverHelper
    {
        /// <summary>
        /// The cover in the current project's ESDF; None when it holds none.
        /// </summary>
        public static MagneticCoverType Current
        {
            get
            {
                MagneticCoverType cover;
                return AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.MagneticCoverType, out cover) ? cover : MagneticCoverType.None;
            }
        }

        /// <summary>
        /// Older projects gave the cover as their power profile (MCP-E, MCP-M); any other profile
        /// has no cover.
        /// </summary>
        public static MagneticCoverType ResolveLegacyCover(DutProfile dutProfile)
        {
            switch (dutProfile)
            {
                case DutProfile.MCPE:
                    return MagneticCoverType.MCPE;
                case DutProfile.MCPM:
                    return MagneticCoverType.MCPM;
                default:
                    return MagneticCoverType.None;
            }
        }

        public static string Description(MagneticCoverType cover)
        {
            return EnumHelper.GetEnumDescription(cover, false);
        }
    }
}
