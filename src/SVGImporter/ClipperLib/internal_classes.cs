/*
 * Field-only records for polygon clipping. They link to one another by reference and hold no
 * logic.
 */
namespace SVGImporter.ClipperLib {
    /// <summary>
    /// An intersection point Pt together with the two edges that cross there.
    /// </summary>
    public class IntersectNode
    {
        internal TEdge Edge1;
        internal TEdge Edge2;
        internal IntPoint Pt;
    };

    /// <summary>
    /// Singly linked through Next. Pairs the left and right bound edges that meet at height Y.
    /// </summary>
    internal class LocalMinima
    {
        internal long Y;
        internal TEdge LeftBound;
        internal TEdge RightBound;
        internal LocalMinima Next;
    };

    /// <summary>
    /// Singly linked list of Y values.
    /// </summary>
    internal class Scanbeam
    {
        internal long Y;
        internal Scanbeam Next;
    };

    /// <summary>
    /// Point in a chain linked both ways through Next and Prev, tagged with Idx.
    /// </summary>
    internal class OutPt
    {
        internal int Idx;
        internal IntPoint Pt;
        internal OutPt Next;
        internal OutPt Prev;
    };

    /// <summary>
    /// Pairs two output points with an offset point.
    /// </summary>
    internal class Join
    {
        internal OutPt OutPt1;
        internal OutPt OutPt2;
        internal IntPoint OffPt;
    };
} //ClipperLib namespace
