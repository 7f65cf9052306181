/*
 * Lazily creates one stats store on first access, a StatsManagerOther component on a new
 * GameObject, and reuses it afterward.
 */
using UnityEngine;

/// <summary>
///  Provides the stats storage instance
/// </summary>
public class StatsManager : MonoBehaviour
{
  static private StatsInterface instance;

  public static StatsInterface Instance
  {
    get
    {
      // Later calls return the same cached object.
      if ( instance == null )
      {
        instance = new GameObject( "StatsManagerOther" ).AddComponent<StatsManagerOther>();
      }

      return instance;
    }
  }
}
