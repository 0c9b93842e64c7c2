using System;
using System.Collections.Generic;
using System.IO;

using KlothoTracker.Controller;
using KlothoTracker.Utility;

namespace KlothoTracker.IO
{
    /// <summary>
    /// Base for the one-item-per-line text files. Subclasses supply the path and the mapping
    /// between one item and one line of ":::"-separated fields.
    /// </summary>
    public abstract class DefaultFileIO<T>
    {
        public const string Separator = ":::";

        // Read:
        // Open the file
        // Read each line, split by ":::"
        // Parse each line into appropriate object (CO filter, CO group, schedule)
        // Close the file
        // Return items

        // Write:
        // Open the file
        // Call write line on the items
        // Close the file

        public abstract string FilePath { get; }

        /// <summary>
        /// Return null to reject a line. Set the error message first, because ReadFile appends it
        /// to its own message.
        /// </summary>
        protected abstract T ParseArgs(string[] args);
        protected abstract bool WriteLine(StreamWriter file, T item);

        public bool FileExists()
        {
            return File.Exists(FilePath);
        }

        /// <summary>
        /// Returns null when the file cannot be opened or any line is rejected, so a caller gets
        /// either every item or none.
        /// </summary>
        public virtual List<T> ReadFile()
        {
            StreamReader file;
            try
            {
                file = new StreamReader(FilePath);
            }
            catch (Exception e)
            {
                KlothoTrackerError.SetMessage("Failed to open file for reading: " + e.Message);
                return null;
            }

            List<T> items = new List<T>();

            while (!file.EndOfStream)
            {
                string line = file.ReadLine();
                // StringSplitOptions.None keeps empty fields, so "a::::::b" splits into "a", ""
                // and "b".
                string[] args = line.Split(new string[] { Separator }, StringSplitOptions.None);
                T item;
                try
                {
                    item = ParseArgs(args);
                }
                catch (Exception e)
                {
                    // A field out of range, such as a number too large for an int or month 13,
                    // throws instead of returning null: the line is rejected all the same.
                    KlothoTrackerError.SetMessage(e.Message);
                    item = default(T);
                }
                if (item == null)
                {
                    KlothoTrackerError.SetMessage("Failed to read line \"" + line + "\": " + KlothoTrackerError.GetMessage());
                    file.Close();
                    file.Dispose();

                    return null;
                }

                items.Add(item);
            }

            file.Close();
            file.Dispose();

            return items;
        }

        public virtual bool WriteFile(List<T> items)
        {
            StreamWriter file;
            try
            {
                // false truncates the file, so the list passed in must hold every item, not only
                // the changed ones.
                file = new StreamWriter(FilePath, false);
            }
            catch (Exception e)
            {
                KlothoTrackerError.SetMessage("Could not write to the schedules file: " + e.Message);
                return false;
            }
            
            foreach (T item in items)
            {
                if (!WriteLine(file, item))
                {
                    file.Close();
                    file.Dispose();
                    return false;
                }
            }

            file.Close();
            file.Dispose();

            return true;
        }
    }
}
