/*
 * Holds fixed layout tables for calibration memory images, kept as text. Each table is a set of
 * rows split by '|', and each row splits by ',' into ID, offset, byte count, default value,
 * description and a 0/1 flag. In the two full tables the first row names those columns. Each full
 * table opens with a CHECK word and a LENGTH word, then runs through numbered blocks that each
 * begin with a two-byte start mark and a one-byte block ID and end in a one-byte ';' delimiter,
 * and it closes with three END_FRAM bytes. The constructor is the only place the three properties
 * are assigned.
 */
namespace TelroTra.Calib
{
    /// <summary>
    /// Has no behaviour beyond its constructor; any parsing of the tables is done by code that
    /// reads these properties.
    /// </summary>
    public class CalibrationBlockSheet
    {
        /// <summary>
        /// Control card layout: block 0 holds system, control card and back plane serial numbers
        /// and revisions, and its IDN default is V-SERIES-PD. Its LENGTH row gives 152, matching
        /// the last END_FRAM row at offset 151 with one byte, so the image covers bytes 0 through
        /// 151.
        /// </summary>
        public string CCRev1Sheet { get; private set; } = null;
        /// <summary>
        /// Test card layout. LENGTH is 446 because its last END_FRAM byte sits at offset 445. After
        /// the system, manufacturing and calibration-date blocks it adds an ADC calibration block,
        /// a rework block and a cable IR drop block.
        /// </summary>
        public string TCRev1Sheet { get; private set; } = null;

        /// <summary>
        /// Only the three closing END_FRAM rows, at offsets 1381 to 1383, with no header row and no
        /// '|' before the first row; a layout ending there spans 1384 bytes.
        /// </summary>
        public string ENDOfFram { get; private set; } = null;

        /// <summary>
        /// Both full tables begin at offset 0 with CHECK (2 bytes) and LENGTH (2 bytes), so block
        /// 0's start mark sits at offset 4 in each.
        /// </summary>
        public CalibrationBlockSheet()
        {
            // Offsets are contiguous: each row starts where the previous one ends, so changing a
            // byte count shifts every later offset, and LENGTH must change with it. Example: IDN
            // starts at 16 and takes 50 bytes, so LICENSE starts at 66; block 0's delimiter sits
            // at 70 and block 1's start mark at 71. IDs repeat ('BLOCK_START', 'Reserved',
            // 'END_FRAM ' with its trailing space), so only the offset identifies a row. Rows
            // flagged 1 in the last column carry non-numeric defaults such as 'V-SERIES-PD',
            // 'XXXXX' or ';'. Descriptions may contain ';' but no ',' or '|', which would break
            // the split.
            CCRev1Sheet = "ID,Offset,Number of bytes,Value,Description,Param" +
                "|CHECK,0,2,0A0A,Validation of file values,0" +
                "|LENGTH,2,2,152,,0" +
                "|BLOCK_START,4,2,0A0A,,0" +
                "|BLOCK_ID,6,1,0,Block ID 0: System Details,0" +
                "|FRAM_REV,7,1,1,FRAM Rev,0" +
                "|SYSTEM_SERIAL_NUMBER,8,2,1,Serial Number of System ,0" +
                "|CC_SERIAL_NUMBER,10,2,1,Serial Number of Control Card,0" +
                "|CC_BOARD_REV,12,1,1,Control card Board Revision ,0" +
                "|BP_SERIAL_NUMBER,13,2,1,Serial Number of back plane Board,0" +
                "|BP_BOARD_REV,15,1,1,Back plane Board Revision ,0" +
                "|IDN,16,50,V-SERIES-PD,Product ID,1" +
                "|LICENSE,66,2,0,License verification,0" +
                "|Usage,68,2,0,License Repeat for verification,0" +
                "|DILIMTER,70,1,;,,1" +

                "|BLOCK_START,71,2,0A0A,,0" +
                "|BLOCK_ID,73,1,1,Block ID 1: Manufacturing Details,0" +
                "|Manufacturing_month,74,1,0,Manufacturing Month in Number,0" +
                "|Manufacturing_year,75,2,0,Manufacturing Year in Number,0" +
                "|Location_of_Manufacturing,77,1,1,Location of Manufacturing ; 1 = BANGALORE / 2 = Taiwan / 3= USA,0" +
                "|DILIMTER,78,1,;,,1" +

                "|BLOCK_START,79,2,0A0A,,0" +
                "|BLOCK_ID,81,1,2,Block 2: Calibration Details,0" +
                "|Calibration_Date,82,1,0,Day of Calibration,0" +
                "|Calibration_Month,83,1,0,Month of Calibration,0" +
                "|Calibration_Year,84,2,0,Year of Calibration,0" +
                "|Next_Calibration_Date,86,1,0,Next Calibration Date,0" +
                "|Next_Calibration_Month,87,1,0,Next Calibration Month,0" +
                "|Next_Calibration_Year,88,2,0,Next Calibration Year,0" +
                "|NAME,90,20,XXXXX,Calibration Engineer,1" +
                "|DILIMTER,110,1,;,,1" +

                "|BLOCK_START,111,2,0A0A,Block Start,0" +
                "|BLOCK_ID,113,1,3,Block 3: Temporary_License,0" +
                "|TEMP_LICENSE,114,2,0,,0" +
                "|License_Start_Date,116,1,0,Start date of License,0" +
                "|License_Start_Month,117,1,0,Start month of License,0" +
                "|License_Start_Year,118,2,0,Start year of License,0" +
                "|License_End_Date,120,1,0,End date of License,0" +
                "|License_End_Month,121,1,0,End month of License,0" +
                "|License_End_Year,122,2,0,End year of License,0" +
                "|License_LastRun_Date,124,1,0,date of last run,0" +
                "|License_LastRun_Month,125,1,0,month of last run,0" +
                "|License_LastRun_Year,126,2,0,year of last run,0" +
                "|Reserved,128,10,0,Reserved,0" +
                "|Reserved,138,10,0,Reserved,0" +
                "|DILIMTER,148,1,;,,1" +
                "|END_FRAM ,149,1,;,,1" +
                "|END_FRAM ,150,1,;,,1" +
                "|END_FRAM ,151,1,;,,1"
                ;
            // Through offset 105 this table follows the control card blocks, shifted down because
            // block 0 holds one serial number and one board revision. Block 3 repeats one 44-byte
            // group per ADC channel: bank, channel number and unit (3 bytes), ten pairs of a
            // two-byte reference value and a two-byte ADC_COUNT (40 bytes), and a delimiter. Six
            // channels numbered 0 to 5 start at 109, so the groups end at 109 + 6 × 44 − 1 = 372
            // and Reserved starts at 373. Reference values are in mV or mA, the largest being
            // 22500, and every ADC_COUNT default is 0. Steps are not always even; CC1 and CC2, for
            // example, go from 3000 to 4000 mV.
            TCRev1Sheet = "ID,Offset,Number of bytes,Value,Description,Param" +
                "|CHECK,0,2,0A0A,Validation of file values,0" +
                "|LENGTH,2,2,446,,0" +
                "|BLOCK_START,4,2,0A0A,,0" +
                "|BLOCK_ID,6,1,0,Block ID 0: System Details,0" +
                "|FRAM_REV,7,1,1,FRAM Rev,0" +
                "|TESTCARD_SERIAL_NUMBER,8,2,1,TEST CARD Serial Number of System ,0" +
                "|FC_BOARD_REV,10,1,1,Functional card Board Revision ,0" +
                "|IDN,11,50,V-TESTCARD,Product ID,1" +
                "|LICENSE,61,2,0,License verification,0" +
                "|Usage,63,2,0,License Repeat for verification,0" +
                "|DILIMTER,65,1,;,,1" +

                "|BLOCK_START,66,2,0A0A,,0" +
                "|BLOCK_ID,68,1,1,Block ID 1: Manufacturing Details,0" +
                "|Manufacturing_month,69,1,0,Manufacturing Month in Number,0" +
                "|Manufacturing_year,70,2,0,Manufacturing Year in Number,0" +
                "|Location_of_Manufacturing,72,1,1,Location of Manufacturing ; 1 = BANGALORE / 2 = Taiwan / 3= USA,0" +
                "|DILIMTER,73,1,;,,1" +

                "|BLOCK_START,74,2,0A0A,,0" +
                "|BLOCK_ID,76,1,2,Block 2: Calibration Details,0" +
                "|Calibration_Date,77,1,0,Day of Calibration,0" +
                "|Calibration_Month,78,1,0,Month of Calibration,0" +
                "|Calibration_Year,79,2,0,Year of Calibration,0" +
                "|Next_Calibration_Date,81,1,0,Next Calibration Date,0" +
                "|Next_Calibration_Month,82,1,0,Next Calibration Month,0" +
                "|Next_Calibration_Year,83,2,0,Next Calibration Year,0" +
                "|NAME,85,20,XXXXX,Calibration Engineer,1" +
                "|DILIMTER,105,1,;,,1" +

                "|BLOCK_START,106,2,0A0A,,0" +
                "|BLOCK_ID,108,1,3,Block 3: ADC BANK 1 Calibration,0" +
                "|ADC_BANK,109,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,110,1,0,VBUS Voltage ,0" +
                "|ADC_UNIT,111,1,V,Unit is volts;Voltage in 1mV Steps,1" +
                "|VOLTAGE1,112,2,0,0mV,0" +
                "|ADC_COUNT,114,2,0,,0" +
                "|VOLTAGE2,116,2,2500,2500mV,0" +
                "|ADC_COUNT,118,2,0,,0" +
                "|VOLTAGE3,120,2,5000,5000mV,0" +
                "|ADC_COUNT,122,2,0,,0" +
                "|VOLTAGE4,124,2,7500,7500mV,0" +
                "|ADC_COUNT,126,2,0,,0" +
                "|VOLTAGE5,128,2,10000,10000mV,0" +
                "|ADC_COUNT,130,2,0,,0" +
                "|VOLTAGE6,132,2,12500,12500mV,0" +
                "|ADC_COUNT,134,2,0,,0" +
                "|VOLTAGE7,136,2,15000,15000mV,0" +
                "|ADC_COUNT,138,2,0,,0" +
                "|VOLTAGE8,140,2,17500,17500mV,0" +
                "|ADC_COUNT,142,2,0,,0" +
                "|VOLTAGE9,144,2,20000,20000mV,0" +
                "|ADC_COUNT,146,2,0,,0" +
                "|VOLTAGE10,148,2,22500,22500mV,0" +
                "|ADC_COUNT,150,2,0,,0" +
                "|DILIMTER,152,1,;,,1" +
                "|ADC_BANK,153,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,154,1,1,VBUS Current,0" +
                "|ADC_UNIT,155,1,A,Unit is Amps;Current in 1mA Steps,1" +
                "|CURRENT1,156,2,0,0mA,0" +
                "|ADC_COUNT,158,2,0,,0" +
                "|CURRENT2,160,2,500,500mA,0" +
                "|ADC_COUNT,162,2,0,,0" +
                "|CURRENT3,164,2,1000,1000mA,0" +
                "|ADC_COUNT,166,2,0,,0" +
                "|CURRENT4,168,2,1500,1500mA,0" +
                "|ADC_COUNT,170,2,0,,0" +
                "|CURRENT5,172,2,2000,2000mA,0" +
                "|ADC_COUNT,174,2,0,,0" +
                "|CURRENT6,176,2,2500,2500mA,0" +
                "|ADC_COUNT,178,2,0,,0" +
                "|CURRENT7,180,2,3000,3000mA,0" +
                "|ADC_COUNT,182,2,0,,0" +
                "|CURRENT8,184,2,3500,3500mA,0" +
                "|ADC_COUNT,186,2,0,,0" +
                "|CURRENT9,188,2,4000,4000mA,0" +
                "|ADC_COUNT,190,2,0,,0" +
                "|CURRENT10,192,2,5000,5000mA,0" +
                "|ADC_COUNT,194,2,0,,0" +
                "|DILIMTER,196,1,;,,1" +
                "|ADC_BANK,197,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,198,1,2,VBUS sense Connector voltage,0" +
                "|ADC_UNIT,199,1,V,Unit is volts;Voltage in 1mV Steps,1" +
                "|VOLTAGE1,200,2,0,0mV,0" +
                "|ADC_COUNT,202,2,0,,0" +
                "|VOLTAGE2,204,2,2500,2500mV,0" +
                "|ADC_COUNT,206,2,0,,0" +
                "|VOLTAGE3,208,2,5000,5000mV,0" +
                "|ADC_COUNT,210,2,0,,0" +
                "|VOLTAGE4,212,2,7500,7500mV,0" +
                "|ADC_COUNT,214,2,0,,0" +
                "|VOLTAGE5,216,2,10000,10000mV,0" +
                "|ADC_COUNT,218,2,0,,0" +
                "|VOLTAGE6,220,2,12500,12500mV,0" +
                "|ADC_COUNT,222,2,0,,0" +
                "|VOLTAGE7,224,2,15000,15000mV,0" +
                "|ADC_COUNT,226,2,0,,0" +
                "|VOLTAGE8,228,2,17500,17500mV,0" +
                "|ADC_COUNT,230,2,0,,0" +
                "|VOLTAGE9,232,2,20000,20000mV,0" +
                "|ADC_COUNT,234,2,0,,0" +
                "|VOLTAGE10,236,2,22500,22500mV,0" +
                "|ADC_COUNT,238,2,0,,0" +
                "|DILIMTER,240,1,;,,1" +
                "|ADC_BANK,241,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,242,1,3,CC1 Voltage,0" +
                "|ADC_UNIT,243,1,V,Unit is volts;Voltage in 1mV Steps,1" +
                "|VOLTAGE1,244,2,0,0mV,0" +
                "|ADC_COUNT,246,2,0,,0" +
                "|VOLTAGE2,248,2,500,500mV,0" +
                "|ADC_COUNT,250,2,0,,0" +
                "|VOLTAGE3,252,2,1000,1000mV,0" +
                "|ADC_COUNT,254,2,0,,0" +
                "|VOLTAGE4,256,2,1500,1500mV,0" +
                "|ADC_COUNT,258,2,0,,0" +
                "|VOLTAGE5,260,2,2000,2000mV,0" +
                "|ADC_COUNT,262,2,0,,0" +
                "|VOLTAGE6,264,2,2500,2500mV,0" +
                "|ADC_COUNT,266,2,0,,0" +
                "|VOLTAGE7,268,2,3000,3000mV,0" +
                "|ADC_COUNT,270,2,0,,0" +
                "|VOLTAGE8,272,2,4000,4000mV,0" +
                "|ADC_COUNT,274,2,0,,0" +
                "|VOLTAGE9,276,2,4500,4500mV,0" +
                "|ADC_COUNT,278,2,0,,0" +
                "|VOLTAGE10,280,2,5000,5000mV,0" +
                "|ADC_COUNT,282,2,0,,0" +
                "|DILIMTER,284,1,;,,1" +
                "|ADC_BANK,285,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,286,1,4,CC2 Voltage,0" +
                "|ADC_UNIT,287,1,V,Unit is volts;Voltage in 1mV Steps,1" +
                "|VOLTAGE1,288,2,0,0mV,0" +
                "|ADC_COUNT,290,2,0,,0" +
                "|VOLTAGE2,292,2,500,500mV,0" +
                "|ADC_COUNT,294,2,0,,0" +
                "|VOLTAGE3,296,2,1000,1000mV,0" +
                "|ADC_COUNT,298,2,0,,0" +
                "|VOLTAGE4,300,2,1500,1500mV,0" +
                "|ADC_COUNT,302,2,0,,0" +
                "|VOLTAGE5,304,2,2000,2000mV,0" +
                "|ADC_COUNT,306,2,0,,0" +
                "|VOLTAGE6,308,2,2500,2500mV,0" +
                "|ADC_COUNT,310,2,0,,0" +
                "|VOLTAGE7,312,2,3000,3000mV,0" +
                "|ADC_COUNT,314,2,0,,0" +
                "|VOLTAGE8,316,2,4000,4000mV,0" +
                "|ADC_COUNT,318,2,0,,0" +
                "|VOLTAGE9,320,2,4500,4500mV,0" +
                "|ADC_COUNT,322,2,0,,0" +
                "|VOLTAGE10,324,2,5000,5000mV,0" +
                "|ADC_COUNT,326,2,0,,0" +
                "|DILIMTER,328,1,;,,1" +
                "|ADC_BANK,329,1,1,ADC Bank 1,0" +
                "|CHANNEL_NO,330,1,5,VCONN Current,0" +
                "|ADC_UNIT,331,1,A,Unit is Amps;Current in 1mA Steps,1" +
                "|CURRENT1,332,2,0,0mA,0" +
                "|ADC_COUNT,334,2,0,,0" +
                "|CURRENT2,336,2,100,100mA,0" +
                "|ADC_COUNT,338,2,0,,0" +
                "|CURRENT3,340,2,200,200mA,0" +
                "|ADC_COUNT,342,2,0,,0" +
                "|CURRENT4,344,2,300,300mA,0" +
                "|ADC_COUNT,346,2,0,,0" +
                "|CURRENT5,348,2,400,400mA,0" +
                "|ADC_COUNT,350,2,0,,0" +
                "|CURRENT6,352,2,500,500mA,0" +
                "|ADC_COUNT,354,2,0,,0" +
                "|CURRENT7,356,2,600,600mA,0" +
                "|ADC_COUNT,358,2,0,,0" +
                "|CURRENT8,360,2,700,700mA,0" +
                "|ADC_COUNT,362,2,0,,0" +
                "|CURRENT9,364,2,800,800mA,0" +
                "|ADC_COUNT,366,2,0,,0" +
                "|CURRENT10,368,2,1000,1000mA,0" +
                "|ADC_COUNT,370,2,0,,0" +
                "|DILIMTER,372,1,;,,1" +
                "|Reserved,373,10,0,Reserved,0" +
                "|Reserved,383,10,0,Reserved,0" +
                "|Reserved,393,10,0,Reserved,0" +
                "|DILIMTER,403,1,;,,1" +

                "|BLOCK_START,404,2,0A0A,Block Start,0" +
                "|BLOCK_ID,406,1,4,FC_Rework_Information,0" +
                "|FC_Board_Rework1,407,1,0,FC Board Rework Info,0" +
                "|FC_Board_Rework2,408,1,0,FC Board Rework Info,0" +
                "|FC_Board_Rework3,409,1,0,FC Board Rework Info,0" +
                "|FC_Board_Rework4,410,1,0,FC Board Rework Info,0" +
                "|Reserved,411,10,0,Reserved,0" +
                "|Reserved,421,10,0,Reserved,0" +
                "|DILIMTER,431,1,;,,1" +

                "|BLOCK_START,432,2,0A0A,Block Start,0" +
                "|BLOCK_ID,434,1,5,Cable1_IR_Drop_Calibration,0" +
                "|IR_DROP_En_Dis,435,1,0,IR Drop Enable or disable for Cable1,0" +
                "|VBUS_IR_Drop,436,2,0,VBUS IR Drop Resistance value,0" +
                "|CC1_IR_Drop,438,2,0,CC1 IR Drop Resistance value,0" +
                "|CC2_IR_Drop,440,2,0,CC2 IR drop Resistance Value,0" +
                "|DILIMTER,442,1,;,,1" +
                "|END_FRAM ,443,1,;,,1" +
                "|END_FRAM ,444,1,;,,1" +
                "|END_FRAM ,445,1,;,,1"
                ;
            // Same three END_FRAM rows as the tails of the full tables, but at offsets 1381 to
            // 1383.
            ENDOfFram = "END_FRAM ,1381,1,;,,1" +
                "|END_FRAM ,1382,1,;,,1" +
                "|END_FRAM ,1383,1,;,,1"
                ;
        }
    }
}
