/*
 * Root of a polygon tree. Top-level nodes sit in the inherited m_Childs, while m_AllPolys lists
 * every node.
 */
using System.Collections.Generic;

namespace SVGImporter.ClipperLib
{
  public class PolyTree : PolyNode
  {
      internal List<PolyNode> m_AllPolys = new List<PolyNode>();

      public PolyTree() {}

      ~PolyTree()
      {
          Clear();
      }

      /// <summary>
      /// Empties both lists, nulling each m_AllPolys entry first. The finalizer calls it too.
      /// </summary>
      public void Clear()
      {
          for (int i = 0; i < m_AllPolys.Count; i++)
              m_AllPolys[i] = null;
          m_AllPolys.Clear();
          m_Childs.Clear();
      }

      public PolyNode GetFirst()
      {
          if (m_Childs.Count > 0)
              return m_Childs[0];
          else
              return null;
      }

      /// <summary>
      /// Counts all nodes in m_AllPolys, not only the top-level children that GetFirst reads.
      /// </summary>
      public int Total
      {
          get
          {
              return m_AllPolys.Count;
          }
      }
  }
} //ClipperLib namespace
