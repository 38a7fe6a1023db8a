/*
 * Collects CasingKey entries in the order they are added and renders them as one line of text.
 */
using System.Collections.Generic;
using System.Text;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
  internal class HotKey
  {
    /// <summary>
    /// Each read returns a new array, so callers cannot change the stored list through it.
    /// </summary>
    public CasingKey[] Keys => _keys.ToArray();




    private readonly List<CasingKey> _keys = new List<CasingKey>();






    public void Add( CasingKey key )
    {
      _keys.Add( key );
    }




    public override string ToString()
    {
      var sb = new StringBuilder();
      for ( var i = 0; i < Keys.Length; i++ )
      {
        sb.Append(Keys[i].ToText());
        // The separator goes only between keys: two keys give "A + B", and no keys give an empty
        // string.
        if ( i < Keys.Length - 1 )
        {
          sb.Append(" + ");
        }
      }
      return sb.ToString();
    }
  }
}
