/*
 * Holds a named set of allowed CO group names. Membership is an exact match through the list's
 * Contains, so for a List of strings it is case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using KlothoTracker.Utility;

namespace KlothoTracker.Model
{
    public class COGroupsFilter
    {
        private IList<string> allowedGroups;

        public string Name { get; protected set; }
        public IList<string> AllowedGroups
        {
            get
            {
                return allowedGroups;
            }
            protected set
            {
                allowedGroups = value;
            }
        }

        public COGroupsFilter(string filterName, IList<string> allowedGroups)
        {
            this.Name = filterName;
            // Stores the caller's list object itself, so later changes to that list change the
            // filter.
            this.allowedGroups = allowedGroups;
        }

        public bool IsGroupAllowed(string coGroupName)
        {
            return this.AllowedGroups.Contains(coGroupName);
        }
    }
}
