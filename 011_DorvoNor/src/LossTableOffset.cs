/*
 * Builds the shared table of per-coil offset values and stores it in the static
 * CalibrationHelper.LossTableDefaultVals dictionary, keyed by CoilType, with two parallel numeric
 * columns per coil. GetOffsetValues is the entry point. When the OffsetBitFiles folder holds at
 * least one JSON file, it tries one JSON file per coil type and falls back to the built-in values
 * for any coil whose file is missing or fails to load. When the folder is absent or holds no JSON
 * file, it hands off to UpdateDefaultData, which fills only the coils chosen by the host's
 * AppMode. UpdateCoilLossTableString supplies every built-in table and logs an error when its two
 * columns differ in length.
 */
using AppFrameWork;
using ElteNor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Security.Policy;
using static System.Net.Mime.MediaTypeNames;

namespace DorvoNor
{
    /// <summary>
    /// Holds no fields. Each method writes its result into CalibrationHelper.LossTableDefaultVals,
    /// so any instance gives the same outcome, and whichever of GetOffsetValues or
    /// UpdateDefaultData ran last decides what the dictionary holds.
    /// </summary>
    public class LossTableOffset
    {
        /// <summary>
        /// Empty constructor; no setup is needed before calling GetOffsetValues, because the work
        /// depends only on the file system and the host object FWAppObj.FWHost.
        /// </summary>
        public LossTableOffset() { }

        /// <summary>
        /// Loads the offset table for each coil type, preferring JSON files on disk and falling
        /// back to compiled-in values coil by coil. With no folder, or no *.json file in it, the
        /// mode-specific defaults from UpdateDefaultData are used. With at least one *.json file,
        /// every coil type except the three excluded below gets an entry, whatever the AppMode.
        /// Nothing is returned; the result replaces CalibrationHelper.LossTableDefaultVals.
        /// </summary>
        public void GetOffsetValues()
        {
            // Replaces the dictionary with a new empty one, so a repeated call does not hit
            // duplicate-key exceptions from Dictionary.Add. Code still holding the previous
            // dictionary reference keeps the old contents.
            CalibrationHelper.LossTableDefaultVals = new Dictionary<CoilType, RPPOffsettable>();
            // The whole file-based path is skipped when this folder is missing; the else branch at
            // the end then loads the mode-specific defaults instead.
            if (Directory.Exists(FWAppObj.FWHost.AppDataFolder + @"AppData\OffsetBitFiles\"))
            {
                // This only tests that the folder holds at least one .json file; the names found
                // here are never read. Files are looked up later by coil name. So a folder whose
                // only JSON file is, say, other.json still takes the per-coil path, and every coil
                // then gets the table UpdateCoilLossTableString returns.
                var filePaths = Directory.GetFiles(FWAppObj.FWHost.AppDataFolder + @"AppData\OffsetBitFiles\", "*.json");

                // An empty folder counts the same as a missing one and falls through to
                // UpdateDefaultData.
                if (filePaths.Length > 0)
                {
                    // Lists every CoilType value, so adding a value to the enum makes this loop
                    // look for a matching JSON file and add an entry for it, with no change needed
                    // here.
                    List<CoilType> coilLit = Enum.GetValues(typeof(CoilType)).Cast<CoilType>().ToList();

                    // Unknown, P2030D_TPT and Simulated are taken out, so no file lookup is made
                    // and no dictionary entry is created for them. UpdateDefaultData does not add
                    // them either, so these keys are never present in LossTableDefaultVals.
                    if (coilLit.Contains(CoilType.Unknown))
                        coilLit.Remove(CoilType.Unknown);

                    if (coilLit.Contains(CoilType.P2030D_TPT))
                        coilLit.Remove(CoilType.P2030D_TPT);

                    if (coilLit.Contains(CoilType.Simulated))
                        coilLit.Remove(CoilType.Simulated);

                    // Each remaining coil type is handled on its own. A bad or missing file for
                    // one coil affects only that coil's entry, and the loop continues with the
                    // next index.
                    for (int i = 0; i < coilLit.Count; i++)
                    {
                        // The file name is the enum name from ToString plus .json. For
                        // CoilType.F8350 the path ends in \AppData\OffsetBitFiles\F8350.json.
                        // Renaming an enum value therefore changes which file that coil reads.
                        var path = FWAppObj.FWHost.AppDataFolder + @"\AppData\OffsetBitFiles\" + coilLit[i] + "." + "json";
                        // A missing file is not an error: the else branch below adds the
                        // compiled-in table without logging anything.
                        if (File.Exists(path))
                        {
                            // The try covers reading and parsing the file, so an I/O error or
                            // malformed JSON sends this coil to the catch fallback instead of
                            // aborting the whole load.
                            try
                            {
                                // This empty object is replaced by the deserialized result below;
                                // it only serves as an initial value.
                                RPPOffsettable lossTable = new RPPOffsettable();
                                // The using block closes the reader and releases the file before
                                // the dictionary is updated, including when ReadToEnd throws.
                                using (StreamReader r = new StreamReader(path))
                                {
                                    // The whole file is read as one string and then parsed in one
                                    // step by the next line.
                                    string json = r.ReadToEnd();

                                    // Json.NET maps the file's properties onto RPPOffsettable. The
                                    // dictionary key comes from the loop variable, not from
                                    // anything inside the file.
                                    lossTable = JsonConvert.DeserializeObject<RPPOffsettable>(json);
                                }
                                // Add runs only after parsing has succeeded. When parsing throws,
                                // no entry exists yet, so the catch block's Add for the same key
                                // does not collide.
                                CalibrationHelper.LossTableDefaultVals.Add(coilLit[i], lossTable);
                            }
                            catch (Exception)
                            {
                                // Logs the coil name only; the exception itself is not recorded in
                                // this message.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RPP Coil exception: " + (coilLit[i]).ToString());
                                // Falls back to the compiled-in table for this coil, so a broken
                                // file leaves the coil with the same values it would have had with
                                // no file at all.
                                CalibrationHelper.LossTableDefaultVals.Add(coilLit[i], UpdateCoilLossTableString(coilLit[i]));
                            }
                        }
                        else {
                            // Missing-file case. For a coil type that UpdateCoilLossTableString
                            // has no branch for, this adds a table whose coiltp is set and whose
                            // two columns are empty.
                            CalibrationHelper.LossTableDefaultVals.Add(coilLit[i], UpdateCoilLossTableString(coilLit[i]));
                        }
                    }
                }
                else
                    UpdateDefaultData();
            }
            else
                UpdateDefaultData();
        }


        /// <summary>
        /// Fills LossTableDefaultVals from compiled-in values only, picking the coils by the host's
        /// AppMode. CalibrationGUI mode gets 21 coil types and RPP mode gets only P760DA; in any
        /// other mode the dictionary is left empty. GetOffsetValues calls this when no JSON file is
        /// available, and being public it can also be called directly to replace any loaded tables
        /// with these defaults.
        /// </summary>
        public void UpdateDefaultData()
        {
            // Starts from a fresh dictionary, so calling this after GetOffsetValues or after a
            // previous call discards earlier entries rather than throwing on duplicate keys.
            CalibrationHelper.LossTableDefaultVals = new Dictionary<CoilType, RPPOffsettable>();
            // The two branches cover different coil sets with no overlap: P760DA appears only
            // under RPP, and none of the calibration coils is loaded in RPP mode.
            if (FWAppObj.FWHost.AppMode == AppModule.CalibrationGUI)
            {
                // Each line builds the table for one coil and adds it. Dictionary.Add throws on a
                // repeated key, so a coil listed here twice would stop the method partway and
                // leave the dictionary partly filled.
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.F8350, UpdateCoilLossTableString(CoilType.F8350));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.F25100, UpdateCoilLossTableString(CoilType.F25100));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P2050D, UpdateCoilLossTableString(CoilType.P2050D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P2012D, UpdateCoilLossTableString(CoilType.P2012D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P2505D, UpdateCoilLossTableString(CoilType.P2505D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P3025D, UpdateCoilLossTableString(CoilType.P3025D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P2610D, UpdateCoilLossTableString(CoilType.P2610D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P1212D, UpdateCoilLossTableString(CoilType.P1212D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760D, UpdateCoilLossTableString(CoilType.P760D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DR, UpdateCoilLossTableString(CoilType.P760DR));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DRA, UpdateCoilLossTableString(CoilType.P760DRA));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DB, UpdateCoilLossTableString(CoilType.P760DB));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DC, UpdateCoilLossTableString(CoilType.P760DC));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DF, UpdateCoilLossTableString(CoilType.P760DF));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DT, UpdateCoilLossTableString(CoilType.P760DT));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P3320R, UpdateCoilLossTableString(CoilType.P3320R));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P3320D, UpdateCoilLossTableString(CoilType.P3320D));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P3320DH, UpdateCoilLossTableString(CoilType.P3320DH));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P3320DJ, UpdateCoilLossTableString(CoilType.P3320DJ));
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P4933DH, UpdateCoilLossTableString(CoilType.P4933DH));
                // P1960DR is built by reusing the P3320D values, so this entry holds its own copy
                // of those numbers, with coiltp set to P1960DR.
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P1960DR, UpdateCoilLossTableString(CoilType.P1960DR));
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.RPP)
            {
                // The only coil loaded in RPP mode when no JSON file is present.
                CalibrationHelper.LossTableDefaultVals.Add(CoilType.P760DA, UpdateCoilLossTableString(CoilType.P760DA));
            }
        }

        /// <summary>
        /// Returns a new RPPOffsettable for the given coil, with coiltp set and the two columns
        /// filled from the constants below. A coil type with no matching branch gets a table with
        /// empty columns; it also passes the length check, since both counts are zero. An exception
        /// raised inside the try is logged, and the partly built table is still returned to the
        /// caller.
        /// </summary>
        private RPPOffsettable UpdateCoilLossTableString(CoilType coil)
        {
            // A fresh object per call keeps the returned tables independent. Editing one coil's
            // lists later does not change another coil's, even where two coils are given identical
            // numbers.
            RPPOffsettable rPPOffsettable = new RPPOffsettable();
            // Set before the branches, so every returned table names its coil, including coils
            // with no branch.
            rPPOffsettable.coiltp = coil;
            // The try wraps all branches and the length check. The catch logs the exception and
            // lets the method return whatever was added up to that point.
            try
            {
                // Branches are tested in order and at most one runs. Each adds its Column2LossVal
                // entries first and then its Column3LossVal entries, and the check after the chain
                // logs an error when the two counts differ.
                if (coil == CoilType.F8350)
                {
                    // F8350 column 2 has ten values. The same ten column-2 and column-3 values are
                    // also used by P2610D and P1212D, each written out separately, so changing one
                    // of these three coils does not change the others.
                    rPPOffsettable.Column2LossVal.Add(0.231);
                    rPPOffsettable.Column2LossVal.Add(0.317);
                    rPPOffsettable.Column2LossVal.Add(0.758);
                    rPPOffsettable.Column2LossVal.Add(0.901);
                    rPPOffsettable.Column2LossVal.Add(0.998);
                    rPPOffsettable.Column2LossVal.Add(1.276);
                    rPPOffsettable.Column2LossVal.Add(1.427);
                    rPPOffsettable.Column2LossVal.Add(1.728);
                    rPPOffsettable.Column2LossVal.Add(1.925);
                    rPPOffsettable.Column2LossVal.Add(2.282);

                    // Ten column-3 values, matching the ten column-2 values above, so the length
                    // check after the chain logs nothing for F8350.
                    rPPOffsettable.Column3LossVal.Add(0.130);
                    rPPOffsettable.Column3LossVal.Add(0.259);
                    rPPOffsettable.Column3LossVal.Add(0.52);
                    rPPOffsettable.Column3LossVal.Add(0.600);
                    rPPOffsettable.Column3LossVal.Add(0.697);
                    rPPOffsettable.Column3LossVal.Add(0.794);
                    rPPOffsettable.Column3LossVal.Add(0.901);
                    rPPOffsettable.Column3LossVal.Add(0.995);
                    rPPOffsettable.Column3LossVal.Add(1.100);
                    rPPOffsettable.Column3LossVal.Add(1.197);
                }
                else if (coil == CoilType.F25100)
                {
                    // F25100 uses seven values in each column, so its counts are equal.
                    rPPOffsettable.Column2LossVal.Add(0.3);
                    rPPOffsettable.Column2LossVal.Add(0.537);
                    rPPOffsettable.Column2LossVal.Add(0.603);
                    rPPOffsettable.Column2LossVal.Add(0.827);
                    rPPOffsettable.Column2LossVal.Add(1.01);
                    rPPOffsettable.Column2LossVal.Add(1.202);
                    rPPOffsettable.Column2LossVal.Add(1.292);

                    rPPOffsettable.Column3LossVal.Add(0.215);
                    rPPOffsettable.Column3LossVal.Add(0.295);
                    rPPOffsettable.Column3LossVal.Add(0.433);
                    rPPOffsettable.Column3LossVal.Add(0.495);
                    rPPOffsettable.Column3LossVal.Add(0.595);
                    rPPOffsettable.Column3LossVal.Add(0.693);
                    rPPOffsettable.Column3LossVal.Add(0.798);
                }
                else if (coil == CoilType.P2050D)
                {
                    // P2050D has five entries per column; column 2 here is given to six decimal
                    // places, while column 3 uses three.
                    rPPOffsettable.Column2LossVal.Add(0.137513);
                    rPPOffsettable.Column2LossVal.Add(0.156849);
                    rPPOffsettable.Column2LossVal.Add(0.2133);
                    rPPOffsettable.Column2LossVal.Add(0.353603);
                    rPPOffsettable.Column2LossVal.Add(0.6246);

                    rPPOffsettable.Column3LossVal.Add(0.031);
                    rPPOffsettable.Column3LossVal.Add(0.063);
                    rPPOffsettable.Column3LossVal.Add(0.13);
                    rPPOffsettable.Column3LossVal.Add(0.259);
                    rPPOffsettable.Column3LossVal.Add(0.417);
                }
                else if (coil == CoilType.P2012D)
                {
                    // P2012D has the shortest tables, three entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.178232);
                    rPPOffsettable.Column2LossVal.Add(0.23507);
                    rPPOffsettable.Column2LossVal.Add(0.31602);

                    rPPOffsettable.Column3LossVal.Add(0.028);
                    rPPOffsettable.Column3LossVal.Add(0.057);
                    rPPOffsettable.Column3LossVal.Add(0.098);
                }
                else if (coil == CoilType.P2505D)
                {
                    // P2505D has ten entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.219308);
                    rPPOffsettable.Column2LossVal.Add(0.26602);
                    rPPOffsettable.Column2LossVal.Add(0.398932);
                    rPPOffsettable.Column2LossVal.Add(0.52732);
                    rPPOffsettable.Column2LossVal.Add(0.675326);
                    rPPOffsettable.Column2LossVal.Add(0.89792);
                    rPPOffsettable.Column2LossVal.Add(1.036912);
                    rPPOffsettable.Column2LossVal.Add(1.244512);
                    rPPOffsettable.Column2LossVal.Add(1.474680);
                    rPPOffsettable.Column2LossVal.Add(1.731676);

                    rPPOffsettable.Column3LossVal.Add(0.154);
                    rPPOffsettable.Column3LossVal.Add(0.195);
                    rPPOffsettable.Column3LossVal.Add(0.308);
                    rPPOffsettable.Column3LossVal.Add(0.395);
                    rPPOffsettable.Column3LossVal.Add(0.494);
                    rPPOffsettable.Column3LossVal.Add(0.62);
                    rPPOffsettable.Column3LossVal.Add(0.692);
                    rPPOffsettable.Column3LossVal.Add(0.792);
                    rPPOffsettable.Column3LossVal.Add(0.892);
                    rPPOffsettable.Column3LossVal.Add(0.991);
                }
                else if (coil == CoilType.P3025D)
                {
                    // P3025D has twelve entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.176);
                    rPPOffsettable.Column2LossVal.Add(0.243);
                    rPPOffsettable.Column2LossVal.Add(0.326);
                    rPPOffsettable.Column2LossVal.Add(0.410);
                    rPPOffsettable.Column2LossVal.Add(0.503);
                    rPPOffsettable.Column2LossVal.Add(0.609);
                    rPPOffsettable.Column2LossVal.Add(0.723);
                    rPPOffsettable.Column2LossVal.Add(0.858);
                    rPPOffsettable.Column2LossVal.Add(0.993);
                    rPPOffsettable.Column2LossVal.Add(1.132);
                    rPPOffsettable.Column2LossVal.Add(1.300);
                    rPPOffsettable.Column2LossVal.Add(1.471);

                    rPPOffsettable.Column3LossVal.Add(0.067);
                    rPPOffsettable.Column3LossVal.Add(0.137);
                    rPPOffsettable.Column3LossVal.Add(0.213);
                    rPPOffsettable.Column3LossVal.Add(0.280);
                    rPPOffsettable.Column3LossVal.Add(0.353);
                    rPPOffsettable.Column3LossVal.Add(0.423);
                    rPPOffsettable.Column3LossVal.Add(0.496);
                    rPPOffsettable.Column3LossVal.Add(0.565);
                    rPPOffsettable.Column3LossVal.Add(0.637);
                    rPPOffsettable.Column3LossVal.Add(0.709);
                    rPPOffsettable.Column3LossVal.Add(0.781);
                    rPPOffsettable.Column3LossVal.Add(0.85);
                }
                else if (coil == CoilType.P2610D)
                {
                    // P2610D carries the same numbers as F8350 in both columns, written out again
                    // here rather than shared.
                    rPPOffsettable.Column2LossVal.Add(0.231);
                    rPPOffsettable.Column2LossVal.Add(0.317);
                    rPPOffsettable.Column2LossVal.Add(0.758);
                    rPPOffsettable.Column2LossVal.Add(0.901);
                    rPPOffsettable.Column2LossVal.Add(0.998);
                    rPPOffsettable.Column2LossVal.Add(1.276);
                    rPPOffsettable.Column2LossVal.Add(1.427);
                    rPPOffsettable.Column2LossVal.Add(1.728);
                    rPPOffsettable.Column2LossVal.Add(1.925);
                    rPPOffsettable.Column2LossVal.Add(2.282);

                    rPPOffsettable.Column3LossVal.Add(0.130);
                    rPPOffsettable.Column3LossVal.Add(0.259);
                    rPPOffsettable.Column3LossVal.Add(0.520);
                    rPPOffsettable.Column3LossVal.Add(0.600);
                    rPPOffsettable.Column3LossVal.Add(0.697);
                    rPPOffsettable.Column3LossVal.Add(0.794);
                    rPPOffsettable.Column3LossVal.Add(0.901);
                    rPPOffsettable.Column3LossVal.Add(0.995);
                    rPPOffsettable.Column3LossVal.Add(1.100);
                    rPPOffsettable.Column3LossVal.Add(1.197);
                }
                else if (coil == CoilType.P1212D)
                {
                    // P1212D also carries the F8350 numbers, written out a third time.
                    rPPOffsettable.Column2LossVal.Add(0.231);
                    rPPOffsettable.Column2LossVal.Add(0.317);
                    rPPOffsettable.Column2LossVal.Add(0.758);
                    rPPOffsettable.Column2LossVal.Add(0.901);
                    rPPOffsettable.Column2LossVal.Add(0.998);
                    rPPOffsettable.Column2LossVal.Add(1.276);
                    rPPOffsettable.Column2LossVal.Add(1.427);
                    rPPOffsettable.Column2LossVal.Add(1.728);
                    rPPOffsettable.Column2LossVal.Add(1.925);
                    rPPOffsettable.Column2LossVal.Add(2.282);

                    rPPOffsettable.Column3LossVal.Add(0.130);
                    rPPOffsettable.Column3LossVal.Add(0.259);
                    rPPOffsettable.Column3LossVal.Add(0.520);
                    rPPOffsettable.Column3LossVal.Add(0.600);
                    rPPOffsettable.Column3LossVal.Add(0.697);
                    rPPOffsettable.Column3LossVal.Add(0.794);
                    rPPOffsettable.Column3LossVal.Add(0.901);
                    rPPOffsettable.Column3LossVal.Add(0.995);
                    rPPOffsettable.Column3LossVal.Add(1.100);
                    rPPOffsettable.Column3LossVal.Add(1.197);
                }
                else if (coil == CoilType.P760D)
                {
                    // P760D has eleven entries per column; P760DR below uses identical numbers.
                    rPPOffsettable.Column2LossVal.Add(0.111);
                    rPPOffsettable.Column2LossVal.Add(0.153);
                    rPPOffsettable.Column2LossVal.Add(0.274);
                    rPPOffsettable.Column2LossVal.Add(0.312);
                    rPPOffsettable.Column2LossVal.Add(0.479);
                    rPPOffsettable.Column2LossVal.Add(0.660);
                    rPPOffsettable.Column2LossVal.Add(0.814);
                    rPPOffsettable.Column2LossVal.Add(0.987);
                    rPPOffsettable.Column2LossVal.Add(1.222);
                    rPPOffsettable.Column2LossVal.Add(1.386);
                    rPPOffsettable.Column2LossVal.Add(1.635);


                    rPPOffsettable.Column3LossVal.Add(0.058);
                    rPPOffsettable.Column3LossVal.Add(0.097);
                    rPPOffsettable.Column3LossVal.Add(0.197);
                    rPPOffsettable.Column3LossVal.Add(0.298);
                    rPPOffsettable.Column3LossVal.Add(0.398);
                    rPPOffsettable.Column3LossVal.Add(0.498);
                    rPPOffsettable.Column3LossVal.Add(0.598);
                    rPPOffsettable.Column3LossVal.Add(0.698);
                    rPPOffsettable.Column3LossVal.Add(0.799);
                    rPPOffsettable.Column3LossVal.Add(0.897);
                    rPPOffsettable.Column3LossVal.Add(0.997);
                }
                else if (coil == CoilType.P760DR)
                {
                    // Same values as P760D in both columns, entered separately.
                    rPPOffsettable.Column2LossVal.Add(0.111);
                    rPPOffsettable.Column2LossVal.Add(0.153);
                    rPPOffsettable.Column2LossVal.Add(0.274);
                    rPPOffsettable.Column2LossVal.Add(0.312);
                    rPPOffsettable.Column2LossVal.Add(0.479);
                    rPPOffsettable.Column2LossVal.Add(0.660);
                    rPPOffsettable.Column2LossVal.Add(0.814);
                    rPPOffsettable.Column2LossVal.Add(0.987);
                    rPPOffsettable.Column2LossVal.Add(1.222);
                    rPPOffsettable.Column2LossVal.Add(1.386);
                    rPPOffsettable.Column2LossVal.Add(1.635);

                    rPPOffsettable.Column3LossVal.Add(0.058);
                    rPPOffsettable.Column3LossVal.Add(0.097);
                    rPPOffsettable.Column3LossVal.Add(0.197);
                    rPPOffsettable.Column3LossVal.Add(0.298);
                    rPPOffsettable.Column3LossVal.Add(0.398);
                    rPPOffsettable.Column3LossVal.Add(0.498);
                    rPPOffsettable.Column3LossVal.Add(0.598);
                    rPPOffsettable.Column3LossVal.Add(0.698);
                    rPPOffsettable.Column3LossVal.Add(0.799);
                    rPPOffsettable.Column3LossVal.Add(0.897);
                    rPPOffsettable.Column3LossVal.Add(0.997);
                }
                else if (coil == CoilType.P760DRA)
                {
                    // P760DRA has fourteen entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.109);
                    rPPOffsettable.Column2LossVal.Add(0.158);
                    rPPOffsettable.Column2LossVal.Add(0.254);
                    rPPOffsettable.Column2LossVal.Add(0.368);
                    rPPOffsettable.Column2LossVal.Add(0.494);
                    rPPOffsettable.Column2LossVal.Add(0.633);
                    rPPOffsettable.Column2LossVal.Add(0.791);
                    rPPOffsettable.Column2LossVal.Add(0.963);
                    rPPOffsettable.Column2LossVal.Add(1.147);
                    rPPOffsettable.Column2LossVal.Add(1.357);
                    rPPOffsettable.Column2LossVal.Add(1.580);
                    rPPOffsettable.Column2LossVal.Add(1.675);
                    rPPOffsettable.Column2LossVal.Add(1.823);
                    rPPOffsettable.Column2LossVal.Add(2.035);

                    rPPOffsettable.Column3LossVal.Add(0.047);
                    rPPOffsettable.Column3LossVal.Add(0.095);
                    rPPOffsettable.Column3LossVal.Add(0.195);
                    rPPOffsettable.Column3LossVal.Add(0.295);
                    rPPOffsettable.Column3LossVal.Add(0.396);
                    rPPOffsettable.Column3LossVal.Add(0.496);
                    rPPOffsettable.Column3LossVal.Add(0.597);
                    rPPOffsettable.Column3LossVal.Add(0.696);
                    rPPOffsettable.Column3LossVal.Add(0.794);
                    rPPOffsettable.Column3LossVal.Add(0.899);
                    rPPOffsettable.Column3LossVal.Add(0.977);
                    rPPOffsettable.Column3LossVal.Add(1.040);
                    rPPOffsettable.Column3LossVal.Add(1.107);
                    rPPOffsettable.Column3LossVal.Add(1.189);
                }
                else if (coil == CoilType.P760DB)
                {
                    // P760DB has eighteen entries per column; P3320DJ further down uses identical
                    // numbers.
                    rPPOffsettable.Column2LossVal.Add(0.158);
                    rPPOffsettable.Column2LossVal.Add(0.162);
                    rPPOffsettable.Column2LossVal.Add(0.254);
                    rPPOffsettable.Column2LossVal.Add(0.345);
                    rPPOffsettable.Column2LossVal.Add(0.453);
                    rPPOffsettable.Column2LossVal.Add(0.567);
                    rPPOffsettable.Column2LossVal.Add(0.693);
                    rPPOffsettable.Column2LossVal.Add(0.818);
                    rPPOffsettable.Column2LossVal.Add(0.973);
                    rPPOffsettable.Column2LossVal.Add(1.124);
                    rPPOffsettable.Column2LossVal.Add(1.295);
                    rPPOffsettable.Column2LossVal.Add(1.477);
                    rPPOffsettable.Column2LossVal.Add(1.649);
                    rPPOffsettable.Column2LossVal.Add(1.852);
                    rPPOffsettable.Column2LossVal.Add(2.059);
                    rPPOffsettable.Column2LossVal.Add(2.272);
                    rPPOffsettable.Column2LossVal.Add(2.511);
                    rPPOffsettable.Column2LossVal.Add(2.75);

                    rPPOffsettable.Column3LossVal.Add(0.065);
                    rPPOffsettable.Column3LossVal.Add(0.083);
                    rPPOffsettable.Column3LossVal.Add(0.169);
                    rPPOffsettable.Column3LossVal.Add(0.256);
                    rPPOffsettable.Column3LossVal.Add(0.341);
                    rPPOffsettable.Column3LossVal.Add(0.431);
                    rPPOffsettable.Column3LossVal.Add(0.514);
                    rPPOffsettable.Column3LossVal.Add(0.600);
                    rPPOffsettable.Column3LossVal.Add(0.687);
                    rPPOffsettable.Column3LossVal.Add(0.772);
                    rPPOffsettable.Column3LossVal.Add(0.860);
                    rPPOffsettable.Column3LossVal.Add(0.948);
                    rPPOffsettable.Column3LossVal.Add(1.028);
                    rPPOffsettable.Column3LossVal.Add(1.115);
                    rPPOffsettable.Column3LossVal.Add(1.202);
                    rPPOffsettable.Column3LossVal.Add(1.289);
                    rPPOffsettable.Column3LossVal.Add(1.379);
                    rPPOffsettable.Column3LossVal.Add(1.465);
                }
                else if (coil == CoilType.P760DC)
                {
                    // P760DC has sixteen entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.070);
                    rPPOffsettable.Column2LossVal.Add(0.212);
                    rPPOffsettable.Column2LossVal.Add(0.263317);
                    rPPOffsettable.Column2LossVal.Add(0.431);
                    rPPOffsettable.Column2LossVal.Add(0.57);
                    rPPOffsettable.Column2LossVal.Add(0.712);
                    rPPOffsettable.Column2LossVal.Add(0.871);
                    rPPOffsettable.Column2LossVal.Add(1.047);
                    rPPOffsettable.Column2LossVal.Add(1.236);
                    rPPOffsettable.Column2LossVal.Add(1.436);
                    rPPOffsettable.Column2LossVal.Add(1.665);
                    rPPOffsettable.Column2LossVal.Add(1.878);
                    rPPOffsettable.Column2LossVal.Add(2.174);
                    rPPOffsettable.Column2LossVal.Add(2.446);
                    rPPOffsettable.Column2LossVal.Add(2.628);
                    rPPOffsettable.Column2LossVal.Add(2.565);

                    rPPOffsettable.Column3LossVal.Add(0.070);
                    rPPOffsettable.Column3LossVal.Add(0.128);
                    rPPOffsettable.Column3LossVal.Add(0.150);
                    rPPOffsettable.Column3LossVal.Add(0.196);
                    rPPOffsettable.Column3LossVal.Add(0.296);
                    rPPOffsettable.Column3LossVal.Add(0.397);
                    rPPOffsettable.Column3LossVal.Add(0.496);
                    rPPOffsettable.Column3LossVal.Add(0.598);
                    rPPOffsettable.Column3LossVal.Add(0.697);
                    rPPOffsettable.Column3LossVal.Add(0.793);
                    rPPOffsettable.Column3LossVal.Add(0.898);
                    rPPOffsettable.Column3LossVal.Add(0.991);
                    rPPOffsettable.Column3LossVal.Add(1.098);
                    rPPOffsettable.Column3LossVal.Add(1.199);
                    rPPOffsettable.Column3LossVal.Add(1.256);
                    rPPOffsettable.Column3LossVal.Add(1.307);
                }
                else if (coil == CoilType.P760DF)
                {
                    // P760DF has twenty-five entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.367);
                    rPPOffsettable.Column2LossVal.Add(0.386);
                    rPPOffsettable.Column2LossVal.Add(0.444);
                    rPPOffsettable.Column2LossVal.Add(0.504);
                    rPPOffsettable.Column2LossVal.Add(0.57);
                    rPPOffsettable.Column2LossVal.Add(0.616);
                    rPPOffsettable.Column2LossVal.Add(0.673);
                    rPPOffsettable.Column2LossVal.Add(0.724);
                    rPPOffsettable.Column2LossVal.Add(0.801);
                    rPPOffsettable.Column2LossVal.Add(0.855);
                    rPPOffsettable.Column2LossVal.Add(0.931);
                    rPPOffsettable.Column2LossVal.Add(0.997);
                    rPPOffsettable.Column2LossVal.Add(1.103);
                    rPPOffsettable.Column2LossVal.Add(1.171);
                    rPPOffsettable.Column2LossVal.Add(1.250);
                    rPPOffsettable.Column2LossVal.Add(1.344);
                    rPPOffsettable.Column2LossVal.Add(1.445);
                    rPPOffsettable.Column2LossVal.Add(1.535);
                    rPPOffsettable.Column2LossVal.Add(1.644);
                    rPPOffsettable.Column2LossVal.Add(1.803);
                    rPPOffsettable.Column2LossVal.Add(1.910);
                    rPPOffsettable.Column2LossVal.Add(2.031);
                    rPPOffsettable.Column2LossVal.Add(2.152);
                    rPPOffsettable.Column2LossVal.Add(2.29);
                    rPPOffsettable.Column2LossVal.Add(2.413);

                    rPPOffsettable.Column3LossVal.Add(0.043);
                    rPPOffsettable.Column3LossVal.Add(0.077);
                    rPPOffsettable.Column3LossVal.Add(0.117);
                    rPPOffsettable.Column3LossVal.Add(0.159);
                    rPPOffsettable.Column3LossVal.Add(0.2);
                    rPPOffsettable.Column3LossVal.Add(0.242);
                    rPPOffsettable.Column3LossVal.Add(0.283);
                    rPPOffsettable.Column3LossVal.Add(0.325);
                    rPPOffsettable.Column3LossVal.Add(0.366);
                    rPPOffsettable.Column3LossVal.Add(0.408);
                    rPPOffsettable.Column3LossVal.Add(0.45);
                    rPPOffsettable.Column3LossVal.Add(0.492);
                    rPPOffsettable.Column3LossVal.Add(0.532);
                    rPPOffsettable.Column3LossVal.Add(0.575);
                    rPPOffsettable.Column3LossVal.Add(0.617);
                    rPPOffsettable.Column3LossVal.Add(0.657);
                    rPPOffsettable.Column3LossVal.Add(0.698);
                    rPPOffsettable.Column3LossVal.Add(0.74);
                    rPPOffsettable.Column3LossVal.Add(0.781);
                    rPPOffsettable.Column3LossVal.Add(0.823);
                    rPPOffsettable.Column3LossVal.Add(0.865);
                    rPPOffsettable.Column3LossVal.Add(0.905);
                    rPPOffsettable.Column3LossVal.Add(0.948);
                    rPPOffsettable.Column3LossVal.Add(0.99);
                    rPPOffsettable.Column3LossVal.Add(1.029);
                }
                else if (coil == CoilType.P760DT)
                {
                    // P760DT has thirty-one entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.359);
                    rPPOffsettable.Column2LossVal.Add(0.406);
                    rPPOffsettable.Column2LossVal.Add(0.456);
                    rPPOffsettable.Column2LossVal.Add(0.493);
                    rPPOffsettable.Column2LossVal.Add(0.560);
                    rPPOffsettable.Column2LossVal.Add(0.621);
                    rPPOffsettable.Column2LossVal.Add(0.677);
                    rPPOffsettable.Column2LossVal.Add(0.736);
                    rPPOffsettable.Column2LossVal.Add(0.811);
                    rPPOffsettable.Column2LossVal.Add(0.871);
                    rPPOffsettable.Column2LossVal.Add(0.915);
                    rPPOffsettable.Column2LossVal.Add(1.026);
                    rPPOffsettable.Column2LossVal.Add(1.098);
                    rPPOffsettable.Column2LossVal.Add(1.189);
                    rPPOffsettable.Column2LossVal.Add(1.258);
                    rPPOffsettable.Column2LossVal.Add(1.351);
                    rPPOffsettable.Column2LossVal.Add(1.445);
                    rPPOffsettable.Column2LossVal.Add(1.498);
                    rPPOffsettable.Column2LossVal.Add(1.614);
                    rPPOffsettable.Column2LossVal.Add(1.716);
                    rPPOffsettable.Column2LossVal.Add(1.815);
                    rPPOffsettable.Column2LossVal.Add(1.912);
                    rPPOffsettable.Column2LossVal.Add(2.026);
                    rPPOffsettable.Column2LossVal.Add(2.137);
                    rPPOffsettable.Column2LossVal.Add(2.251);
                    rPPOffsettable.Column2LossVal.Add(2.368);
                    rPPOffsettable.Column2LossVal.Add(2.499);
                    rPPOffsettable.Column2LossVal.Add(2.620);
                    rPPOffsettable.Column2LossVal.Add(2.743);
                    rPPOffsettable.Column2LossVal.Add(2.751);
                    rPPOffsettable.Column2LossVal.Add(2.887);


                    rPPOffsettable.Column3LossVal.Add(0.077);
                    rPPOffsettable.Column3LossVal.Add(0.118);
                    rPPOffsettable.Column3LossVal.Add(0.159);
                    rPPOffsettable.Column3LossVal.Add(0.203);
                    rPPOffsettable.Column3LossVal.Add(0.244);
                    rPPOffsettable.Column3LossVal.Add(0.284);
                    rPPOffsettable.Column3LossVal.Add(0.327);
                    rPPOffsettable.Column3LossVal.Add(0.368);
                    rPPOffsettable.Column3LossVal.Add(0.409);
                    rPPOffsettable.Column3LossVal.Add(0.451);
                    rPPOffsettable.Column3LossVal.Add(0.492);
                    rPPOffsettable.Column3LossVal.Add(0.535);
                    rPPOffsettable.Column3LossVal.Add(0.577);
                    rPPOffsettable.Column3LossVal.Add(0.617);
                    rPPOffsettable.Column3LossVal.Add(0.657);
                    rPPOffsettable.Column3LossVal.Add(0.703);
                    rPPOffsettable.Column3LossVal.Add(0.746);
                    rPPOffsettable.Column3LossVal.Add(0.768);
                    rPPOffsettable.Column3LossVal.Add(0.824);
                    rPPOffsettable.Column3LossVal.Add(0.868);
                    rPPOffsettable.Column3LossVal.Add(0.906);
                    rPPOffsettable.Column3LossVal.Add(0.949);
                    rPPOffsettable.Column3LossVal.Add(0.991);
                    rPPOffsettable.Column3LossVal.Add(1.035);
                    rPPOffsettable.Column3LossVal.Add(1.073);
                    rPPOffsettable.Column3LossVal.Add(1.116);
                    rPPOffsettable.Column3LossVal.Add(1.161);
                    rPPOffsettable.Column3LossVal.Add(1.201);
                    rPPOffsettable.Column3LossVal.Add(1.239);
                    rPPOffsettable.Column3LossVal.Add(1.284);
                    rPPOffsettable.Column3LossVal.Add(1.329);
                }
                else if (coil == CoilType.P3320R)
                {
                    // P3320R has the longest tables, thirty-three entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.299);
                    rPPOffsettable.Column2LossVal.Add(0.330);
                    rPPOffsettable.Column2LossVal.Add(0.483);
                    rPPOffsettable.Column2LossVal.Add(0.559);
                    rPPOffsettable.Column2LossVal.Add(0.652);
                    rPPOffsettable.Column2LossVal.Add(0.761);
                    rPPOffsettable.Column2LossVal.Add(0.859);
                    rPPOffsettable.Column2LossVal.Add(0.944);
                    rPPOffsettable.Column2LossVal.Add(1.018);
                    rPPOffsettable.Column2LossVal.Add(1.106);
                    rPPOffsettable.Column2LossVal.Add(1.205);
                    rPPOffsettable.Column2LossVal.Add(1.294);
                    rPPOffsettable.Column2LossVal.Add(1.392);
                    rPPOffsettable.Column2LossVal.Add(1.492);
                    rPPOffsettable.Column2LossVal.Add(1.602);
                    rPPOffsettable.Column2LossVal.Add(1.715);
                    rPPOffsettable.Column2LossVal.Add(1.840);
                    rPPOffsettable.Column2LossVal.Add(1.965);
                    rPPOffsettable.Column2LossVal.Add(2.091);
                    rPPOffsettable.Column2LossVal.Add(2.206);
                    rPPOffsettable.Column2LossVal.Add(2.353);
                    rPPOffsettable.Column2LossVal.Add(2.499);
                    rPPOffsettable.Column2LossVal.Add(2.649);
                    rPPOffsettable.Column2LossVal.Add(2.771);
                    rPPOffsettable.Column2LossVal.Add(2.946);
                    rPPOffsettable.Column2LossVal.Add(3.107);
                    rPPOffsettable.Column2LossVal.Add(3.234);
                    rPPOffsettable.Column2LossVal.Add(3.417);
                    rPPOffsettable.Column2LossVal.Add(3.600);
                    rPPOffsettable.Column2LossVal.Add(3.81);
                    rPPOffsettable.Column2LossVal.Add(3.962);
                    rPPOffsettable.Column2LossVal.Add(4.218);
                    rPPOffsettable.Column2LossVal.Add(4.453);



                    rPPOffsettable.Column3LossVal.Add(0.041);
                    rPPOffsettable.Column3LossVal.Add(0.049);
                    rPPOffsettable.Column3LossVal.Add(0.105);
                    rPPOffsettable.Column3LossVal.Add(0.160);
                    rPPOffsettable.Column3LossVal.Add(0.216);
                    rPPOffsettable.Column3LossVal.Add(0.272);
                    rPPOffsettable.Column3LossVal.Add(0.327);
                    rPPOffsettable.Column3LossVal.Add(0.381);
                    rPPOffsettable.Column3LossVal.Add(0.440);
                    rPPOffsettable.Column3LossVal.Add(0.495);
                    rPPOffsettable.Column3LossVal.Add(0.549);
                    rPPOffsettable.Column3LossVal.Add(0.605);
                    rPPOffsettable.Column3LossVal.Add(0.671);
                    rPPOffsettable.Column3LossVal.Add(0.716);
                    rPPOffsettable.Column3LossVal.Add(0.771);
                    rPPOffsettable.Column3LossVal.Add(0.826);
                    rPPOffsettable.Column3LossVal.Add(0.883);
                    rPPOffsettable.Column3LossVal.Add(0.938);
                    rPPOffsettable.Column3LossVal.Add(0.997);
                    rPPOffsettable.Column3LossVal.Add(1.047);
                    rPPOffsettable.Column3LossVal.Add(1.105);
                    rPPOffsettable.Column3LossVal.Add(1.163);
                    rPPOffsettable.Column3LossVal.Add(1.222);
                    rPPOffsettable.Column3LossVal.Add(1.271);
                    rPPOffsettable.Column3LossVal.Add(1.328);
                    rPPOffsettable.Column3LossVal.Add(1.387);
                    rPPOffsettable.Column3LossVal.Add(1.436);
                    rPPOffsettable.Column3LossVal.Add(1.494);
                    rPPOffsettable.Column3LossVal.Add(1.553);
                    rPPOffsettable.Column3LossVal.Add(1.612);
                    rPPOffsettable.Column3LossVal.Add(1.659);
                    rPPOffsettable.Column3LossVal.Add(1.720);
                    rPPOffsettable.Column3LossVal.Add(1.772);
                }
                else if (coil == CoilType.P3320D)
                {
                    // P3320D has thirty-one entries per column; the P1960DR branch below reuses
                    // this table through a recursive call.
                    rPPOffsettable.Column2LossVal.Add(0.342);
                    rPPOffsettable.Column2LossVal.Add(0.373);
                    rPPOffsettable.Column2LossVal.Add(0.430);
                    rPPOffsettable.Column2LossVal.Add(0.465);
                    rPPOffsettable.Column2LossVal.Add(0.519);
                    rPPOffsettable.Column2LossVal.Add(0.573);
                    rPPOffsettable.Column2LossVal.Add(0.627);
                    rPPOffsettable.Column2LossVal.Add(0.673);
                    rPPOffsettable.Column2LossVal.Add(0.752);
                    rPPOffsettable.Column2LossVal.Add(0.801);
                    rPPOffsettable.Column2LossVal.Add(0.867);
                    rPPOffsettable.Column2LossVal.Add(0.948);
                    rPPOffsettable.Column2LossVal.Add(1.016);
                    rPPOffsettable.Column2LossVal.Add(1.095);
                    rPPOffsettable.Column2LossVal.Add(1.171);
                    rPPOffsettable.Column2LossVal.Add(1.250);
                    rPPOffsettable.Column2LossVal.Add(1.353);
                    rPPOffsettable.Column2LossVal.Add(1.425);
                    rPPOffsettable.Column2LossVal.Add(1.525);
                    rPPOffsettable.Column2LossVal.Add(1.626);
                    rPPOffsettable.Column2LossVal.Add(1.727);
                    rPPOffsettable.Column2LossVal.Add(1.807);
                    rPPOffsettable.Column2LossVal.Add(1.955);
                    rPPOffsettable.Column2LossVal.Add(2.014);
                    rPPOffsettable.Column2LossVal.Add(2.121);
                    rPPOffsettable.Column2LossVal.Add(2.247);
                    rPPOffsettable.Column2LossVal.Add(2.349);
                    rPPOffsettable.Column2LossVal.Add(2.437);
                    rPPOffsettable.Column2LossVal.Add(2.563);
                    rPPOffsettable.Column2LossVal.Add(2.707);
                    rPPOffsettable.Column2LossVal.Add(2.795);

                    rPPOffsettable.Column3LossVal.Add(0.056);
                    rPPOffsettable.Column3LossVal.Add(0.076);
                    rPPOffsettable.Column3LossVal.Add(0.118);
                    rPPOffsettable.Column3LossVal.Add(0.160);
                    rPPOffsettable.Column3LossVal.Add(0.201);
                    rPPOffsettable.Column3LossVal.Add(0.243);
                    rPPOffsettable.Column3LossVal.Add(0.284);
                    rPPOffsettable.Column3LossVal.Add(0.327);
                    rPPOffsettable.Column3LossVal.Add(0.368);
                    rPPOffsettable.Column3LossVal.Add(0.408);
                    rPPOffsettable.Column3LossVal.Add(0.450);
                    rPPOffsettable.Column3LossVal.Add(0.492);
                    rPPOffsettable.Column3LossVal.Add(0.534);
                    rPPOffsettable.Column3LossVal.Add(0.576);
                    rPPOffsettable.Column3LossVal.Add(0.618);
                    rPPOffsettable.Column3LossVal.Add(0.660);
                    rPPOffsettable.Column3LossVal.Add(0.701);
                    rPPOffsettable.Column3LossVal.Add(0.744);
                    rPPOffsettable.Column3LossVal.Add(0.785);
                    rPPOffsettable.Column3LossVal.Add(0.826);
                    rPPOffsettable.Column3LossVal.Add(0.871);
                    rPPOffsettable.Column3LossVal.Add(0.907);
                    rPPOffsettable.Column3LossVal.Add(0.949);
                    rPPOffsettable.Column3LossVal.Add(0.990);
                    rPPOffsettable.Column3LossVal.Add(1.034);
                    rPPOffsettable.Column3LossVal.Add(1.078);
                    rPPOffsettable.Column3LossVal.Add(1.119);
                    rPPOffsettable.Column3LossVal.Add(1.155);
                    rPPOffsettable.Column3LossVal.Add(1.200);
                    rPPOffsettable.Column3LossVal.Add(1.244);
                    rPPOffsettable.Column3LossVal.Add(1.279);
                }
                else if (coil == CoilType.P1960DR) //the 1960DR has the same DC offsets as the P3320D, so we can just refer recursively.
                {
                    // The recursive call passes a different coil and stops after one level,
                    // because the P3320D branch does not recurse. It returns a fresh table, so the
                    // object created at the top of this call is dropped, and its coiltp with it.
                    rPPOffsettable = UpdateCoilLossTableString(CoilType.P3320D);
                    // Without this line the P1960DR table would report coiltp as P3320D, the value
                    // set inside the recursive call. The length check below then runs again on the
                    // copied lists: thirty-one against thirty-one.
                    rPPOffsettable.coiltp = CoilType.P1960DR;
                }
                else if (coil == CoilType.P3320DH)
                {
                    // P3320DH has ten entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.19218);
                    rPPOffsettable.Column2LossVal.Add(0.3183);
                    rPPOffsettable.Column2LossVal.Add(0.686573);
                    rPPOffsettable.Column2LossVal.Add(0.815735);
                    rPPOffsettable.Column2LossVal.Add(0.994162);
                    rPPOffsettable.Column2LossVal.Add(1.207);
                    rPPOffsettable.Column2LossVal.Add(1.414448);
                    rPPOffsettable.Column2LossVal.Add(1.656570);
                    rPPOffsettable.Column2LossVal.Add(1.915279);
                    rPPOffsettable.Column2LossVal.Add(2.19620);

                    rPPOffsettable.Column3LossVal.Add(0.130);
                    rPPOffsettable.Column3LossVal.Add(0.258);
                    rPPOffsettable.Column3LossVal.Add(0.521);
                    rPPOffsettable.Column3LossVal.Add(0.595);
                    rPPOffsettable.Column3LossVal.Add(0.694);
                    rPPOffsettable.Column3LossVal.Add(0.800);
                    rPPOffsettable.Column3LossVal.Add(0.896);
                    rPPOffsettable.Column3LossVal.Add(0.997);
                    rPPOffsettable.Column3LossVal.Add(1.097);
                    rPPOffsettable.Column3LossVal.Add(1.199);
                }
                else if (coil == CoilType.P3320DJ)
                {
                    // P3320DJ repeats the P760DB numbers, all eighteen per column.
                    rPPOffsettable.Column2LossVal.Add(0.158);
                    rPPOffsettable.Column2LossVal.Add(0.162);
                    rPPOffsettable.Column2LossVal.Add(0.254);
                    rPPOffsettable.Column2LossVal.Add(0.345);
                    rPPOffsettable.Column2LossVal.Add(0.453);
                    rPPOffsettable.Column2LossVal.Add(0.567);
                    rPPOffsettable.Column2LossVal.Add(0.693);
                    rPPOffsettable.Column2LossVal.Add(0.818);
                    rPPOffsettable.Column2LossVal.Add(0.973);
                    rPPOffsettable.Column2LossVal.Add(1.124);
                    rPPOffsettable.Column2LossVal.Add(1.295);
                    rPPOffsettable.Column2LossVal.Add(1.477);
                    rPPOffsettable.Column2LossVal.Add(1.649);
                    rPPOffsettable.Column2LossVal.Add(1.852);
                    rPPOffsettable.Column2LossVal.Add(2.059);
                    rPPOffsettable.Column2LossVal.Add(2.272);
                    rPPOffsettable.Column2LossVal.Add(2.511);
                    rPPOffsettable.Column2LossVal.Add(2.75);

                    rPPOffsettable.Column3LossVal.Add(0.065);
                    rPPOffsettable.Column3LossVal.Add(0.083);
                    rPPOffsettable.Column3LossVal.Add(0.169);
                    rPPOffsettable.Column3LossVal.Add(0.256);
                    rPPOffsettable.Column3LossVal.Add(0.341);
                    rPPOffsettable.Column3LossVal.Add(0.431);
                    rPPOffsettable.Column3LossVal.Add(0.514);
                    rPPOffsettable.Column3LossVal.Add(0.600);
                    rPPOffsettable.Column3LossVal.Add(0.687);
                    rPPOffsettable.Column3LossVal.Add(0.772);
                    rPPOffsettable.Column3LossVal.Add(0.860);
                    rPPOffsettable.Column3LossVal.Add(0.948);
                    rPPOffsettable.Column3LossVal.Add(1.028);
                    rPPOffsettable.Column3LossVal.Add(1.115);
                    rPPOffsettable.Column3LossVal.Add(1.202);
                    rPPOffsettable.Column3LossVal.Add(1.289);
                    rPPOffsettable.Column3LossVal.Add(1.379);
                    rPPOffsettable.Column3LossVal.Add(1.465);
                }
                else if (coil == CoilType.P4933DH)
                {
                    // P4933DH has eleven entries per column.
                    rPPOffsettable.Column2LossVal.Add(0.178);
                    rPPOffsettable.Column2LossVal.Add(0.302);
                    rPPOffsettable.Column2LossVal.Add(0.453);
                    rPPOffsettable.Column2LossVal.Add(0.631);
                    rPPOffsettable.Column2LossVal.Add(0.838);
                    rPPOffsettable.Column2LossVal.Add(1.083);
                    rPPOffsettable.Column2LossVal.Add(1.319);
                    rPPOffsettable.Column2LossVal.Add(1.629);
                    rPPOffsettable.Column2LossVal.Add(1.917);
                    rPPOffsettable.Column2LossVal.Add(2.258);
                    rPPOffsettable.Column2LossVal.Add(2.626);

                    rPPOffsettable.Column3LossVal.Add(0.129);
                    rPPOffsettable.Column3LossVal.Add(0.235);
                    rPPOffsettable.Column3LossVal.Add(0.354);
                    rPPOffsettable.Column3LossVal.Add(0.474);
                    rPPOffsettable.Column3LossVal.Add(0.593);
                    rPPOffsettable.Column3LossVal.Add(0.718);
                    rPPOffsettable.Column3LossVal.Add(0.827);
                    rPPOffsettable.Column3LossVal.Add(0.956);
                    rPPOffsettable.Column3LossVal.Add(1.069);
                    rPPOffsettable.Column3LossVal.Add(1.192);
                    rPPOffsettable.Column3LossVal.Add(1.313);
                }
                else if (coil == CoilType.P760DA)
                {
                    // P760DA has seven entries per column; it is the coil UpdateDefaultData loads
                    // in RPP mode.
                    rPPOffsettable.Column2LossVal.Add(0.276);
                    rPPOffsettable.Column2LossVal.Add(0.404);
                    rPPOffsettable.Column2LossVal.Add(0.571);
                    rPPOffsettable.Column2LossVal.Add(0.711);
                    rPPOffsettable.Column2LossVal.Add(1.155);
                    rPPOffsettable.Column2LossVal.Add(1.391);
                    rPPOffsettable.Column2LossVal.Add(1.665);

                    rPPOffsettable.Column3LossVal.Add(0.107);
                    rPPOffsettable.Column3LossVal.Add(0.200);
                    rPPOffsettable.Column3LossVal.Add(0.418);
                    rPPOffsettable.Column3LossVal.Add(0.580);
                    rPPOffsettable.Column3LossVal.Add(0.739);
                    rPPOffsettable.Column3LossVal.Add(0.864);
                    rPPOffsettable.Column3LossVal.Add(0.992);
                }
                // Compares only lengths, not values. F8350 gives 10 and 10 and passes, while a
                // branch with, say, 10 column-2 values and 9 column-3 values would be logged. The
                // table is returned either way, so a mismatch does not stop loading.
                if (rPPOffsettable.Column2LossVal.Count != rPPOffsettable.Column3LossVal.Count)
                {
                    // The message does not name the coil; to find the mismatch, compare the entry
                    // counts of each branch.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "##### ---------RPP column mismtach---------###");

                }
            }
            catch (Exception ee)
            {
                // Includes the full exception text through the interpolated ee, unlike the
                // file-load catch in GetOffsetValues, which logs only the coil name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"##### --------- Coil RPP loadd data Exception---------###{ee}");
            }
            // Returned both on success and after a logged exception; for P1960DR this is the
            // object returned by the recursive call.
            return rPPOffsettable;
        }

    }
}
