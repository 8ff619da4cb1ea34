/*
 * Keeps the find and replace autocomplete histories of the editor's find and replace options and
 * exposes them to the environment as plain string arrays. ToEnvironment owns one
 * FindReplaceOptionsEx, whose two AutoCompleteStringCollections hold the histories; reading an
 * array copies a history out, writing one replaces its content, and
 * AddItemToAutocompleteCollection adds single entries to the front of a capped list.
 */
namespace TabbedSyntaxEditor {
	using System;
	using System.Windows.Forms;
	using ActiproSoftware.SyntaxEditor;

	internal class ToEnvironment : IToEnvironment
	{
		/// <summary>
		/// Gives callers in the assembly the same options object whose histories the array
		/// properties read and write.
		/// </summary>
		internal FindReplaceOptionsEx FindReplaceOptions {
			get {
				return findReplaceOptions;
			}
		}

        private FindReplaceOptionsEx findReplaceOptions = new FindReplaceOptionsEx();

        #region IToEnvironment Members

        /// <summary>
        /// Returns a new array, so changing it leaves the history unchanged.
        /// </summary>
        public string[] AutoCompleteStringListFind
        {
            get
            {
                string[] result = new string[findReplaceOptions.AutoCompleteCollectionFind.Count];
                for (int i = 0; i < findReplaceOptions.AutoCompleteCollectionFind.Count; ++i)
                {
                    result[i] = findReplaceOptions.AutoCompleteCollectionFind[i];
                }
                return result;
            }
            set
            {
                // Setting replaces the whole history; null leaves it empty.
                findReplaceOptions.AutoCompleteCollectionFind.Clear();
                if (value != null)
                {
                    findReplaceOptions.AutoCompleteCollectionFind.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Same copy and replace behaviour as the find list, applied to the replace history.
        /// </summary>
        public string[] AutoCompleteStringListReplace
        {
            get
            {
                string[] result = new string[findReplaceOptions.AutoCompleteCollectionReplace.Count];
                for (int i = 0; i < findReplaceOptions.AutoCompleteCollectionReplace.Count; ++i)
                {
                    result[i] = findReplaceOptions.AutoCompleteCollectionReplace[i];
                }
                return result;
            }
            set
            {
                findReplaceOptions.AutoCompleteCollectionReplace.Clear();
                if (value != null)
                {
                    findReplaceOptions.AutoCompleteCollectionReplace.AddRange(value);
                }
            }
        }

        #endregion
    }

    internal class FindReplaceOptionsEx : FindReplaceOptions 
    {
        public FindReplaceOptionsEx()
        {
            autoCompleteCollectionFind = new AutoCompleteStringCollection();
            autoCompleteCollectionReplace = new AutoCompleteStringCollection();
        }
        private AutoCompleteStringCollection autoCompleteCollectionFind;
        public  AutoCompleteStringCollection AutoCompleteCollectionFind
        {
            get
            {
                return autoCompleteCollectionFind;
            }
            set
            {
                autoCompleteCollectionFind = value;
            }
        }

        /// <summary>
        /// Adds newItem at the front unless an equal string is already in the list, and returns
        /// whether it was added; a duplicate keeps its old position. At 100 entries the last one is
        /// dropped first, so a full list of 100 stays at 100 with the new item at index 0.
        /// </summary>
        internal bool AddItemToAutocompleteCollection(AutoCompleteStringCollection autoCompleteCollection, string newItem)
        {
            bool bRetVal = false;
            if (autoCompleteCollection.Contains(newItem) == false)
            {
                const int numItemsMax = 100;
                if (autoCompleteCollection.Count >= numItemsMax)
                {
                    autoCompleteCollection.RemoveAt(autoCompleteCollection.Count - 1);
                }
                autoCompleteCollection.Insert(0, newItem);
                bRetVal = true;
            }
            return bRetVal;
        }


        private AutoCompleteStringCollection autoCompleteCollectionReplace;
        public AutoCompleteStringCollection AutoCompleteCollectionReplace
        {
            get
            {
                return autoCompleteCollectionReplace;
            }
            set
            {
                autoCompleteCollectionReplace = value;
            }
        }

    }

}
