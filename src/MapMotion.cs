/*
 * Smooths 2D positions per long identity across frames, tracking up to 97 identities in parallel
 * arrays. sample eases the stored position toward the new target by an exponential factor of
 * elapsed time and snaps instead when the gap in time or distance is large. When every slot is
 * used, a new identity takes the slot with the smallest frame number.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace ClearMinimap;

sealed class MapMotion
{
    readonly long[] identities=new long[97];
    readonly Vector2[] positions=new Vector2[97];
    readonly int[] frames=new int[97];
    readonly float[] times=new float[97];
    int count;

    public Vector2 sample(long identity,Vector2 target,int frame,float seconds)
    {
        // A non-finite target or time throws, which keeps NaN out of stored positions.
        if(!float.IsFinite(target.LengthSquared()) || !float.IsFinite(seconds))
            throw new ArgumentOutOfRangeException(nameof(target));
        int index=-1;
        for(int candidate=0; candidate<count; candidate++)
            if(identities[candidate]==identity){index=candidate;break;}
        if(index<0)
        {
            if(count<identities.Length)index=count++;
            else
            {
                index=0;
                for(int candidate=1; candidate<count; candidate++)
                    if(frames[candidate]<frames[index])index=candidate;
            }
            identities[index]=identity;
            positions[index]=target;
            frames[index]=frame;
            times[index]=seconds;
            return target;
        }
        // Repeated calls within one frame return the same value without advancing.
        if(frames[index]==frame)return positions[index];
        float elapsed=seconds-times[index];
        // Snaps when time did not advance, more than 0.25 s passed, or the points are over 30
        // units apart (900 squared).
        if(elapsed <= 0 || elapsed > 0.25f || Vector2.DistanceSquared(positions[index],target) > 900f)
            positions[index]=target;
        else
            positions[index]=Vector2.Lerp(positions[index],target,1-MathF.Exp(-elapsed/0.045f));
        frames[index]=frame;
        times[index]=seconds;
        return positions[index];
    }

    /// <summary>
    /// Only count is zeroed; old slot contents are overwritten as slots are reused.
    /// </summary>
    public void reset() => count=0;
}
