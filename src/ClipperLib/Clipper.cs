namespace ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used winding rules for polygon filling are EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
    //Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
    //see http://glprogramming.com/red/chapter11.html
    internal enum EdgeSide { esLeft, esRight };
    /// <summary>
    /// Even-odd fills by crossing count; non-zero, positive and negative by winding number.
    /// </summary>
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    public enum JoinType { jtSquare, jtRound, jtMiter };
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
    /// <summary>
    /// Internal and separate from the game's own Direction enum.
    /// </summary>
    internal enum Direction { dRightToLeft, dLeftToRight };
}
