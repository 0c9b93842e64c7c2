/*
 * Converts CO group filters to and from lines holding the filter name followed by any number of
 * allowed group names, all separated by the shared separator.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using KlothoTracker.Model;
using KlothoTracker.Utility;

namespace KlothoTracker.IO
{
    public class COGroupsFiltersFileIO : DefaultFileIO<COGroupsFilter>
    {
        public static string COGroupsFiltersFilePath
        {
            get
            {
                return "filters.txt";
            }
        }

        public override string FilePath
        {
            get
            {
                return COGroupsFiltersFilePath;
            }
        }

        /// <summary>
        /// "Mine:::A:::B" gives a filter named Mine that allows A and B. A line holding only a name
        /// gives a filter with an empty allowed list.
        /// </summary>
        protected override COGroupsFilter ParseArgs(string[] args)
        {
            if (args.Length == 0)
            {
                KlothoTrackerError.SetMessage("Invalid number of arguments for a CO groups filter.");
                return null;
            }

            IList<string> allowedGroups = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                allowedGroups.Add(args[i]);
            }

            COGroupsFilter filter = new COGroupsFilter(args[0], allowedGroups);
            return filter;
        }

        protected override bool WriteLine(StreamWriter file, COGroupsFilter item)
        {
            // The line is built outside the try, so only a failure to write it is caught and
            // turned into an error message.
            StringBuilder argBuilder = new StringBuilder();
            argBuilder.Append(item.Name);
            foreach (string coGroup in item.AllowedGroups)
            {
                argBuilder.Append(Separator + coGroup);
            }

            try
            {
                file.WriteLine(argBuilder.ToString());
            }
            catch (Exception e)
            {
                KlothoTrackerError.SetMessage(e.Message);
                return false;
            }

            return true;
        }
    }
}
