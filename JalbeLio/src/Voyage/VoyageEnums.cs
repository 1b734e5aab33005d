namespace Voyage
{
  /// <summary>
  /// The six sides of a hex cell, clockwise from the top. Neighbouring values are neighbouring
  /// sides; North and NorthWest are neighbours too.
  /// </summary>
  public enum Side
  {
    North,
    NorthEast,
    SouthEast,
    South,
    SouthWest,
    NorthWest
  }

  /// <summary>
  /// The order in which the sides of a ring are filled.
  /// </summary>
  public enum RoutePriorityMode
  {
    Clockwise,
    CounterClockwise,
    NearestFirst
  }

  /// <summary>
  /// Rings fills all six sides of every ring; Route places one chart per ring, each turning at
  /// most one side from the one before.
  /// </summary>
  public enum VoyagePlanMode
  {
    Rings,
    Route
  }
}
