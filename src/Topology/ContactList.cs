/*
 * Stores contacts between pairs of objects in a two-key dictionary keyed by left and right object
 * ID, keeping at most one contact per key. In symmetric mode a pair counts as unordered: both
 * orders are checked for duplicates, and the IDs are swapped so the smaller one, by
 * String.Compare, comes first. Contacts yields a list sorted by left ID and then right ID, built
 * lazily and cached until the next add or remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Topology;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Topology
{
  /// <summary>
  /// contactList holts contact instance values (where and how are two objects clashing together)
  /// </summary>
  public class ContactList : CpiPersistence, IContactList
  {
    /// <summary>
    /// Null means the cache is stale; every add and remove resets it so that Contacts rebuilds it.
    /// </summary>
    private List<IContact> _sortedContacts;

    public ContactList(double eps, EUnit unit)
    {
      _eps = eps;
      _unit = unit;
    }

    public ContactList() 
    {
    }

    public ContactList(IInitializer initObj)
    {
    }

    public ContactList(double eps, EUnit unit, bool sym)
    {
      _eps = eps;
      _unit = unit;
      _sym = sym;
    }

    /// <summary>
    /// Field initializers run before constructor bodies, so constructor arguments override these
    /// defaults.
    /// </summary>
    private double _eps = 0.0001;

    /// <summary>
    /// Defines the euclidians maximum distance 
    /// or zero distance if the clash is a contact
    /// </summary>
    public double Eps
    {
      get { return _eps; }
      set { _eps = value; }
    }

    private bool _sym = true;

    public bool Sym
    {
      get { return _sym; }
      set { _sym = value; }
    }

    private EUnit _unit = (EUnit)Enum.Parse(typeof(EUnit), "m");

    public string Unit
    {
      get { return Util.Unit.ToString(_unit); }
      set { _unit = Util.Unit.ToUnit(value); }
    }

    private DblKeyDictionary<string, string, IContact> _cList = new DblKeyDictionary<string, string, IContact>();

    /// <summary>
    /// adds a contact to the contactList
    /// If the contactList is symmetric (sym==true) the clashing
    /// order will be sorted
    /// </summary>
    /// <param name="objPair"></param>
    public void AddContact(Contact objPair)
    {
      // The cache is reset even when the contact turns out to be a duplicate and is not added.
      _sortedContacts = null;
      if (_sym)
      {
        //symmentric
        if (_cList.Contains(objPair.IDLeft, objPair.IDRight) ||
          _cList.Contains(objPair.IDRight, objPair.IDLeft)) { return; }
        // Adding ("B","A") stores the contact under ("A","B") and also swaps the IDs on the passed
        // Contact object itself.
        if (String.Compare(objPair.IDLeft, objPair.IDRight) > 0)
        {
          string h = objPair.IDLeft;
          objPair.IDLeft = objPair.IDRight;
          objPair.IDRight = h;
        }
        _cList.Add(objPair.IDLeft, objPair.IDRight, objPair);
      }
      else
      {
        //unsymmetric
        if (_cList.Contains(objPair.IDLeft, objPair.IDRight))
        {
          return;
        }
        _cList.Add(objPair.IDLeft, objPair.IDRight, objPair);
      }
    }

    /// <summary>
    /// Finds a clashing (IContact between the objects with leftId and rightId
    /// </summary>
    /// <param name="leftId"></param>
    /// <param name="rightId"></param>
    /// <returns>the found clashing (IContact</returns>
    public IContact FindContact(string leftId, string rightId)
    {
      // Both orders are tried, so callers need not know which order AddContact stored.
      if (_sym)
      {
        IContact contact = _cList[leftId, rightId];
        if (contact != null) { return contact; }
        contact = _cList[rightId, leftId];
        if (contact != null) { return contact; }
      }
      else
      {
        IContact contact = _cList[leftId, rightId];
        if (contact != null) { return contact; }
      }
      return null;
    }

    /// <summary>
    /// Returns the list unchanged; ordering comes only from Contacts.
    /// </summary>
    public ContactList Sort() 
    {
      return this;
    }

    /// <summary>
    /// Here all referenced elements should be validated (if they refer to existing concepts)
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public bool IsValid(ValidationContext context)
    {
      // Unit must fit in 50 characters. Contacts are checked only when hierarchy checks are
      // allowed, and &= makes every contact run even after a failure.
      bool isValid = CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);

      if (context.CanCheckHierachy)
      {
        foreach (var contact in Contacts)
        {
          isValid &= contact.IsValid(context);
        }
      }
      return isValid;
    }

    public void RemoveContacts(string objID)
    {
      _sortedContacts = null;
      // All contacts with objID as the left key go at once. Contacts with objID as the right key
      // are first collected and then removed after the loop, so _cList is not changed while it is
      // being enumerated.
      Dictionary<string, IContact> foundFirst = _cList.SecondKeys(objID);
      if (foundFirst != null) { _cList.Remove(objID); }
      Dictionary<string, string> secondKeys = new Dictionary<string, string>();
      foreach (var dkv in _cList)
      {
        if (dkv.Key2 == objID)
        {
          if (!secondKeys.ContainsKey(dkv.Key1))
          {
            secondKeys.Add(dkv.Key1, dkv.Key2);
          }
        }
      }
      foreach (KeyValuePair<string, string> kvp in secondKeys)
      {
        _cList.Remove(kvp.Key, kvp.Value);
      }
    }

    public IEnumerable<IContact> Contacts
    {
      get
      {
        if (_sortedContacts == null)
        {
          _sortedContacts = new List<IContact>();
          // Keys ("B","A"), ("A","C") and ("A","B") come out as A-B, A-C, B-A.
          IEnumerable<string> p = _cList.FirstKeys.OrderBy(s => s).Select(s => s);
          IEnumerable<IContact> c;
          foreach (string s in p)
          {
            c = (from contact in _cList.SecondKeys(s).Values
                 orderby contact.IDRight
                 select contact).Select(contact => contact);
            _sortedContacts.AddRange(c);
          }
        }
        return _sortedContacts;
      }
    }

    #region IContactList members

    public void AddContact(IContact c)
    {
      // Only Contact instances are stored; any other IContact implementation is ignored without
      // error.
      Contact contact = c as Contact;
      if (contact != null) { AddContact(contact); }
    }

    [Obsolete("This method is obsolete; Use property ContactsCount instead!!")]
    public int CountContacts()
    {
      return _cList.Count();
    }

    public int ContactsCount
    {
      get
      {
        return _cList.Count();
      }
    }

    #endregion
  }
}
