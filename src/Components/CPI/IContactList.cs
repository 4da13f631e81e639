namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ContactList.
    /// </summary>
    public interface IContactList
    {
        /// <summary>Removes every contact naming the object on either side.</summary>
        void RemoveContacts(string objID);
    }
}
