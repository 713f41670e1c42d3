using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

/////<summary>
/////A named page entry with a priority.
/////</summary>
public class PageEntry
{
  private String label;
  private int priority;

  public String Label
  {
    get
    {
      return label;
    }
    private set
    {
      label = value;
    }
  }

  public int Priority
  {
    get
    {
      return (priority);
    }
    private set
    {
      priority = value;
    }
  }

  public PageEntry (String label, int priority)
  {
    Label = label;
    Priority = priority;
  }

}

/////<summary>
/////PageRegistry holds a collection of PageEntry objects.
/////</summary>
public static class PageRegistry
{
  static private ArrayList pages;

  static PageRegistry ()
  {
    pages = new ArrayList (50);
  }

  /////<summary>
  /////Remove all pages
  /////</summary>
  public static void ClearPages ()
  {
    if (pages != null) {
      pages.Clear ();
    }
  }

  /////<summary>
  /////Find a page.
  /////</summary>
  /////<param name="name">Page name.</param>
  /////<returns>Return the PageEntry object.</returns>
  public static PageEntry FindPage (String name)
  {
    if (!String.IsNullOrEmpty (name))
    {
      foreach (PageEntry entry in pages)
      {
        if (String.Compare (name, entry.Label, true) == 0) 
        {
          return entry;
        }
      }
    }
    return null;
  }

  /////<summary>
  /////Add a page into the collection.
  /////</summary>
  /////<param name="page">The page entry.</param>
  /////<returns>Return true if the page is added successfully. Otherwise return false.</returns>
  public static bool AddPage (PageEntry page)
  {
    bool lv_result = false;
    try
    {
      if (pages == null)
      {
        pages = new ArrayList ();
      }
      if ((FindPage(page.Label) != null) || (pages.Add(page) < 0))
      {
              return false;
      }
      lv_result = true;
    }
    catch
    {}
    return (lv_result);
  }
  ////<summary>
  ////Return all the pages.
  ////</summary>
  /////<returns>The array of page names.</returns>
  public static System.Collections.ArrayList GetPageNames ()
  {
    ArrayList lv_result;
    lv_result = new ArrayList ();
    if (pages != null)
    {
      foreach (PageEntry ld_device in pages)
      {
        lv_result.Add (ld_device.Label);
      }
    }
    return lv_result;
  }
}
/////<summary>
/////Name validation helper.
/////</summary>
public static class NameValidator
{
  /////<summary>
  /////Is it a valid name.
  /////</summary>
  /////<returns>bool</returns>
  public static bool IsValidName(String name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return false;
    }
    if ((name.CompareTo(PingClient.UnscrambleLiteral("", 12)) == 0) || (name.CompareTo(PingClient.UnscrambleLiteral("", 12)) == 0))
    {
      return true;
    }
    return false;
  }
}
