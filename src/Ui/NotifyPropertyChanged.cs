/*
 * Base for objects that raise INotifyPropertyChanged events: derived classes call
 * OnPropertyChanged, and the public PropertyNotificationEnabled switch, on from construction, can
 * silence them.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace QuariNex.Components.Model.Ui
{
  public abstract class NotifyPropertyChanged : INotifyPropertyChanged
  {
    #region INotifyPropertyChanged Member

    public NotifyPropertyChanged()
    {
      PropertyNotificationEnabled = true;
    }

    public bool PropertyNotificationEnabled
    {
      get;
      set;
    }
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Both a subscriber and the switch are required; changes made while notification is off are
      // not queued or replayed later.
      if (this.PropertyChanged != null && this.PropertyNotificationEnabled)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method from non-DEBUG builds, so their
    /// arguments are not evaluated there either.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    protected void VerifyPropertyName(string propertyName)
    {
      // Look up the property name among the
      // public, instance properties of this object.
      if (TypeDescriptor.GetProperties(this)[propertyName] == null)
      {
      }
    } 
    #endregion
  }
}
