/*
 * Keeps the in-memory CO groups and the filters over them, each in a dictionary keyed by name, and
 * keeps both in step with their files. Every public change method checks for a clashing name,
 * edits the dictionary, writes the affected files when AutoSave is on, and then raises the changed
 * events. The built-in "???" group and "All" filter exist from construction and are left out of
 * every file write. "All" is refilled from the group names whenever OnCOGroupsChanged fires. A
 * group rename is carried into every filter that lists it and, with AutoSave, into the schedules
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using KlothoTracker.IO;
using KlothoTracker.Model;
using KlothoTracker.Utility;

namespace KlothoTracker.Controller
{
    public class COGroupsManager
    {
        /// <summary>
        /// Name of the fallback group that GetCOGroup returns for unknown names; it is created with
        /// TimeSpan.MaxValue as its reschedule time and is never written to the groups file.
        /// </summary>
        public static string UnknownCOGroupName = "???";
        /// <summary>
        /// Name of the filter that lists every group name; GetFilter falls back to it and
        /// WriteFiltersFile leaves it out.
        /// </summary>
        public static string AllFilterName = "All";


        /// <summary>
        /// When true, each add, delete or change writes the affected files at once; when false,
        /// callers must call WriteCOGroupsFile and WriteFiltersFile themselves.
        /// </summary>
        public bool AutoSave { get; set; }
        public ICollection<string> GetPossibleGroups { get { return coGroups.Keys; } }
        public ICollection<string> GetPossibleFilters { get { return filters.Keys; } }
        public event Action OnCOGroupsChanged;
        public event Action OnFiltersChanged;

        /// <summary>
        /// Keyed by group name; ChangeCOGroup re-keys an entry on rename so the key stays equal to
        /// the group's Name.
        /// </summary>
        Dictionary<string, EditableCOGroup> coGroups;
        Dictionary<string, EditableCOGroupsFilter> filters;
        private KlothoTrackerMain klothoTracker;

        public COGroupsManager(KlothoTrackerMain klothoTracker)
        {
            this.klothoTracker = klothoTracker;
            AutoSave = true;

            coGroups = new Dictionary<string, EditableCOGroup>();
            coGroups.Add(UnknownCOGroupName, new EditableCOGroup(UnknownCOGroupName, TimeSpan.MaxValue));

            filters = new Dictionary<string, EditableCOGroupsFilter>();
            filters.Add(AllFilterName, new EditableCOGroupsFilter(AllFilterName));

            // Subscribed here, before any outside handler, so the All filter already lists a new
            // group when later OnCOGroupsChanged handlers run.
            OnCOGroupsChanged += updateTheAllFilter;
        }



        /// <summary>
        /// Returns the stored instance, so a caller holding it sees later renames and reschedule
        /// changes made through ChangeCOGroup.
        /// </summary>
        public COGroup GetCOGroup(string name)
        {
            if (!coGroups.ContainsKey(name))
            {
                Logging.Log("Given CO group does not exist: " + name, LogLevel.WARNING);
                return coGroups[UnknownCOGroupName];
            }

            return coGroups[name];
        }


        public COGroupsFilter GetFilter(string name)
        {
            // A null name yields null rather than the All filter.
            if (name == null)
                return null;

            if (!filters.ContainsKey(name))
            {
                Logging.Log("Given CO groups filter does not exist: " + name, LogLevel.WARNING);
                return filters[AllFilterName];
            }

            return filters[name];
        }


        public bool AddCOGroup(string name, TimeSpan rescheduleTime)
        {
            if (coGroups.ContainsKey(name))
            {
                KlothoTrackerError.SetMessage("Group with the name \"" + name + "\" already exists.");
                return false;
            }

            EditableCOGroup newCOGroup = new EditableCOGroup(name, rescheduleTime);

            coGroups.Add(newCOGroup.Name, newCOGroup);

            if (AutoSave)
                WriteCOGroupsFile();

            // Raised after the write, so handlers see the group already stored; updateTheAllFilter
            // then adds the name to All.
            invokeOnCOGroupsChanged();
            return true;
        }


        public bool AddFilter(string name, IList<string> allowedGroups)
        {
            if (filters.ContainsKey(name))
            {
                KlothoTrackerError.SetMessage("A CO groups filter with the name \"" + name + "\" already exists.");
                return false;
            }

            EditableCOGroupsFilter newFilter = new EditableCOGroupsFilter(name, allowedGroups);

            filters.Add(newFilter.Name, newFilter);

            if (AutoSave)
                WriteFiltersFile();

            invokeOnFiltersChanged();
            return true;
        }


        /// <summary>
        /// Removing a name that is not present changes nothing, but the files are still written and
        /// both events still raised.
        /// </summary>
        public void DeleteCOGroup(string name)
        {
            coGroups.Remove(name);

            if (AutoSave)
                WriteCOGroupsFile();

            // Removes the deleted group from every filter, and saves and announces the filters.
            foreach (EditableCOGroupsFilter filter in filters.Values)
                filter.RemoveAllowedGroup(name);

            if (AutoSave)
                WriteFiltersFile();

            invokeOnFiltersChanged();
            invokeOnCOGroupsChanged();
        }


        public void DeleteFilter(string name)
        {
            filters.Remove(name);

            if (AutoSave)
                WriteFiltersFile();

            invokeOnFiltersChanged();
        }


        public bool ChangeCOGroup(string currentName, string newName, TimeSpan newRescheduleTime)
        {
            // Keeping the same name is allowed and only updates the reschedule time; currentName
            // must exist, or the indexer below throws KeyNotFoundException.
            if (currentName != newName && coGroups.ContainsKey(newName))
            {
                KlothoTrackerError.SetMessage("Group with the name \"" + newName + "\" already exists.");
                return false;
            }

            EditableCOGroup coGroup = coGroups[currentName];
            if (currentName != newName)
            {
                coGroups.Remove(currentName);
                coGroups.Add(newName, coGroup);

                // The filters that allow the group allow it under its new name.
                foreach (EditableCOGroupsFilter filter in filters.Values)
                {
                    // Remove returns true only for filters that listed the old name, so a filter
                    // that left the group out does not gain it; All is among the filters handled
                    // here.
                    if (filter.AllowedGroups.Remove(currentName))
                        filter.AddAllowedGroup(newName);
                }
            }

            // The object itself is renamed after re-keying, so the dictionary key and Name agree
            // again.
            coGroup.ChangeName(newName);
            coGroup.ChangeRescheduleTime(newRescheduleTime);

            if (AutoSave)
            {
                WriteCOGroupsFile();
                WriteFiltersFile();
                // The schedules file names each schedule's group too.
                if (currentName != newName)
                    klothoTracker.SchedulesManager.WriteScheduleFile();
            }

            // Filters are announced first; the groups event then runs updateTheAllFilter, which
            // finds the new name already listed and adds nothing.
            invokeOnFiltersChanged();
            invokeOnCOGroupsChanged();
            return true;
        }


        public bool ChangeFilter(string currentName, string newName, IList<string> allowedGroups)
        {
            if (currentName != newName && filters.ContainsKey(newName))
            {
                KlothoTrackerError.SetMessage("A CO groups filter with the name \"" + newName + "\" already exists.");
                return false;
            }

            // currentName must exist, or the indexer throws KeyNotFoundException.
            EditableCOGroupsFilter filter = filters[currentName];
            if (currentName != newName)
            {
                filters.Remove(currentName);
                filters.Add(newName, filter);
            }

            filter.ChangeName(newName);
            // The allowed list is replaced by the given one as a whole, not merged with the old
            // one.
            filter.SetAllowedGroups(allowedGroups);

            if (AutoSave)
                WriteFiltersFile();

            invokeOnFiltersChanged();
            return true;
        }


        /// <summary>
        /// Returns true when the file is missing or was read, and false only when ReadFile returned
        /// null.
        /// </summary>
        public bool ReadCOGroupsFile()
        {
            Logging.Log("Reading the CO groups file.");

            COGroupsFileIO io = new COGroupsFileIO();
            if (!io.FileExists())
            {
                Logging.Log("No CO groups file found. Starting with no pre-defined groups.", LogLevel.WARNING);
                return true;
            }

            List<COGroup> coGroupsList = io.ReadFile();
            if (coGroupsList == null)
                return false;

            // Adds to whatever is already held, so a name already in the dictionary, including
            // "???", makes Dictionary.Add throw ArgumentException.
            foreach (COGroup coGroup in coGroupsList)
                coGroups.Add(coGroup.Name, new EditableCOGroup(coGroup.Name, coGroup.RescheduleTime));

            Logging.Log("Successfully read the CO groups file.");
            // This event fills the All filter with the loaded names.
            invokeOnCOGroupsChanged();
            return true;
        }


        /// <summary>
        /// Same contract as ReadCOGroupsFile: a missing file counts as success, and null from
        /// ReadFile counts as failure.
        /// </summary>
        public bool ReadFiltersFile()
        {
            Logging.Log("Reading the CO groups filters file.");

            COGroupsFiltersFileIO io = new COGroupsFiltersFileIO();
            if (!io.FileExists())
            {
                Logging.Log("No CO groups filters file found.", LogLevel.WARNING);
                return true;
            }

            List<COGroupsFilter> filtersList = io.ReadFile();
            if (filtersList == null)
                return false;

            // Loaded filters are wrapped in the editable type so ChangeFilter and DeleteCOGroup
            // can later change them.
            foreach (COGroupsFilter filter in filtersList)
                filters.Add(filter.Name, new EditableCOGroupsFilter(filter.Name, filter.AllowedGroups));

            Logging.Log("Successfully read the CO groups filters file.");
            invokeOnFiltersChanged();
            return true;
        }


        public bool WriteCOGroupsFile()
        {
            Logging.Log("Writing the CO groups file.");

            COGroupsFileIO io = new COGroupsFileIO();
            // A copy of the values, so removing "???" from it leaves the dictionary untouched.
            List<COGroup> coGroupsList = new List<COGroup>(coGroups.Values);
            coGroupsList.Remove(coGroups[UnknownCOGroupName]);

            bool success = io.WriteFile(coGroupsList);

            // On failure the error text held in KlothoTrackerError is logged and the user is told
            // in a message box; the result is also returned to the caller.
            if (!success)
            {
                Logging.Log("Failed to write the CO groups file: " + KlothoTrackerError.GetMessage(), LogLevel.ERROR);
                MessageBox.Show("Failed to write the CO groups file.\nUnfortunately, some of your CO groups or your whole CO groups file might be lost.\nPlease contact us at support@contact.example along with your log file.");
            }
            else
                Logging.Log("Successfully written the CO groups file.");

            return success;
        }


        public bool WriteFiltersFile()
        {
            Logging.Log("Writing the CO groups filters file.");

            COGroupsFiltersFileIO io = new COGroupsFiltersFileIO();
            List<COGroupsFilter> filtersList = new List<COGroupsFilter>(filters.Values);
            // All is rebuilt from the groups at run time, so it is not stored.
            filtersList.Remove(filters[AllFilterName]);

            bool success = io.WriteFile(filtersList);

            if (!success)
            {
                Logging.Log("Failed to write the CO groups filters file: " + KlothoTrackerError.GetMessage(), LogLevel.ERROR);
                MessageBox.Show("Failed to write the CO groups filters file.\nUnfortunately, some of your CO groups filters or your whole CO groups filters file might be lost.\nPlease contact us at support@contact.example along with your log file.");
            }
            else
                Logging.Log("Successfully written the CO groups filters file.");

            return success;
        }


        private void invokeOnCOGroupsChanged()
        {
            // The delegate is null when no handler is subscribed.
            if (OnCOGroupsChanged != null)
                OnCOGroupsChanged();
        }


        private void invokeOnFiltersChanged()
        {
            if (OnFiltersChanged != null)
                OnFiltersChanged();
        }


        private void updateTheAllFilter()
        {
            // Only adds names. A deleted or renamed group is dropped from this filter by
            // DeleteCOGroup or ChangeCOGroup.
            EditableCOGroupsFilter all = filters[AllFilterName];
            foreach (COGroup coGroup in coGroups.Values)
                all.AddAllowedGroup(coGroup.Name);
        }



        /// <summary>
        /// Private subclass that reaches COGroup's protected setters, so only this manager can
        /// rename a group or change its reschedule time.
        /// </summary>
        private class EditableCOGroup : COGroup
        {
            public EditableCOGroup(string name, TimeSpan rescheduleTime) : base(name, rescheduleTime) { }

            public void ChangeName(string newName)
            {
                this.Name = newName;
            }

            public void ChangeRescheduleTime(TimeSpan newRescheduleTime)
            {
                this.RescheduleTime = newRescheduleTime;
            }
        }


        /// <summary>
        /// Private subclass that gives this manager write access to a filter's name and allowed
        /// list.
        /// </summary>
        private class EditableCOGroupsFilter : COGroupsFilter
        {
            /// <summary>
            /// Starts with an empty list; used for All, which updateTheAllFilter fills.
            /// </summary>
            public EditableCOGroupsFilter(string name) : base(name, new List<string>()) { }
            public EditableCOGroupsFilter(string name, IList<string> allowedGroups) : base(name, allowedGroups) { }

            public void ChangeName(string newName)
            {
                this.Name = newName;
            }

            public void SetAllowedGroups(IList<string> allowedGroups)
            {
                this.AllowedGroups = allowedGroups;
            }

            /// <summary>
            /// Skips names already listed, so repeated updateTheAllFilter runs add no duplicates.
            /// </summary>
            public void AddAllowedGroup(string newAllowedGroup)
            {
                if (!AllowedGroups.Contains(newAllowedGroup))
                    AllowedGroups.Add(newAllowedGroup);
            }

            public void RemoveAllowedGroup(string allowedGroup)
            {
                AllowedGroups.Remove(allowedGroup);
            }
        }
    }
}
