/*
 * Wraps an ArrayList exposed through a read-only property, with a Count that reports zero when no
 * list is held; the static constructor sets IsReady to true.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Math = System.Math;

public class ItemList
{
  public static bool IsReady;
  private ArrayList items;

  static ItemList()
  {
    IsReady = true;
  }

  public ArrayList Items
  {
    get { return items; }
  }

  public int Count
  {
    get
    {
      if (Items == null)
        return 0;
      return Items.Count;
    }
  }
}
