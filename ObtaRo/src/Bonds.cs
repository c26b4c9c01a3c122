/*
 * Empty subclass, so it behaves exactly like BaseBonds.
 */
using GC_XamarinLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;


namespace ObtaRo 
{
  public class Bonds : BaseBonds
  {
    
  }
}
