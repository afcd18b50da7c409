/*
 * Reads a text file line by line and splits each line on commas into a list of string arrays, one
 * array per line, reporting any read error in a message box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CyroFen
{
    static class CSVParser
    {
        public static List<string[]> parseCSV(string path)
        {
            List<string[]> parsedData = new List<string[]>();

            try
            {
                using (System.IO.StreamReader readFile = new System.IO.StreamReader(path))
                {
                    string line;
                    while ((line = readFile.ReadLine()) != null)
                    {
                        // Splits on every comma, so quoted fields containing commas are split too.
                        string[] row = line.Split(',');
                        parsedData.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // On error, rows read before the failure are still returned.
            return parsedData;
        }
    }
}
