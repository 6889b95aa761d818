/*
 * Strategy holder: interpolate passes both lists to the strategy given at construction, and what
 * goes into result is up to that strategy.
 */
using System.Collections.Generic;

public class InterpolateContext
{
    private InterpoalateStrategyInterface interpoalateStrategyInterface;

    public InterpolateContext(InterpoalateStrategyInterface interpoalateStrategyInterface)
    {
        this.interpoalateStrategyInterface = interpoalateStrategyInterface;
    }

    public void interpolate(List<IntVector2> points, List<IntVector2> result)
    {
       this.interpoalateStrategyInterface.interpolate(points, result);
    }
}
