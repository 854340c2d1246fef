/*
 * Settings holder whose two properties create their value on first read, so the getters never
 * return null. Assigning null resets a property, and the next read yields a new empty
 * ProjectSetting or list.
 */
using System.Collections.Generic;
using Assemble.Desktop.Login.Models;

namespace ClassEditor.Models
{
   class ClassEditorSettings
   {
      ProjectSetting _projectSetting = null;
      public ProjectSetting ProjectSetting
      {
         get
         {
            return (_projectSetting != null) ? _projectSetting : (_projectSetting = new ProjectSetting());
         }
         set
         {
            _projectSetting = value;
         }
      }

      List<CalculatedProperty> _calculatedProperties;
      public List<CalculatedProperty> CalculatedProperties
      {
         get
         {
            return (_calculatedProperties != null) ? _calculatedProperties : (_calculatedProperties = new List<CalculatedProperty>());
         }
         set
         {
            _calculatedProperties = value;
         }
      }
   }
}
