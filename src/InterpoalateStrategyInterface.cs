/*
 * Contract for an interpolation step that reads a list of integer points and writes into a second
 * list supplied by the caller.
 */
using System.Collections.Generic;

public interface InterpoalateStrategyInterface
{
	void interpolate(List<IntVector2> points, List<IntVector2> result);
}
