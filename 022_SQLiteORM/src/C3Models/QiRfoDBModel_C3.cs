namespace SQLiteORM.C3Models
{
    /// <summary>
    /// Represents the model for RFO data used in C3 systems.
    /// </summary>
    public class QiRfoDBModel_C3
    {
        /// <summary>
        /// Gets or sets the unique identifier for the RFO data.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the RFO position enumeration value.
        /// </summary>
        public string RFO_ENUM { get; set; }

        /// <summary>
        /// Gets or sets the coil number associated with the RFO.
        /// </summary>
        public int RFO_COIL { get; set; }

        /// <summary>
        /// Gets or sets the description of the foreign object.
        /// </summary>
        public string FOREIGN_OBJECT { get; set; }

        /// <summary>
        /// Gets or sets the radial offset of the TPR.
        /// </summary>
        public double RADIAL_OFFSET_OF_TPR { get; set; }

        /// <summary>
        /// Gets or sets the distance between the interface surfaces.
        /// </summary>
        public double DISTANCE_BETWEEN_INTERFACE_SURFACES { get; set; }

        /// <summary>
        /// Gets or sets the radial offset of the RFO.
        /// </summary>
        public double RADIAL_OFFSET_OF_RFO { get; set; }

        /// <summary>
        /// Gets or sets the maximum temperature of the RFO.
        /// </summary>
        public int MAXIMUM_TEMPERATURE { get; set; }
    }

}
