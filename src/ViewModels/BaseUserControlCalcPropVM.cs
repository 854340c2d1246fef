/*
 * Holds per-property validation messages for WPF-style error binding; AddError and RemoveError
 * change the store and then raise ErrorsChanged so that bound views call GetErrors again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ClassEditor.ViewModels
{
    /// <summary>
    /// Keeps the validation errors of the calculated-property and filter view models, one message
    /// per property, as OpenAssembleVM does for the sign-in dialog.
    /// </summary>
    public class BaseUserControlCalcPropVM : INotifyDataErrorInfo
    {
        /// <summary>
        /// Property name to its messages; every list holds one message, and HasErrors stays true
        /// while any key remains.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            if (this._errors.ContainsKey(propertyName))
                return this._errors[propertyName];
            // A property with no entry yields null rather than an empty list.
            return null;
        }

        public bool HasErrors => this._errors.Count > 0;

        public void AddError(string propertyName, string error)
        {
            // Replaces rather than appends: AddError("Name", "a") then AddError("Name", "b")
            // leaves only "b".
            _errors[propertyName] = new List<string>() { error };
            NotifyErrorsChanged(propertyName);
        }

        public void RemoveError(string propertyName)
        {
            if (_errors.ContainsKey(propertyName))
                _errors.Remove(propertyName);
            // Raised whether or not an entry was removed.
            NotifyErrorsChanged(propertyName);
        }

        public void NotifyErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
