/*
 * Unit tests for the minimap's motion smoothing and projection rules. One test feeds a single
 * MapMotion a scripted run of samples per identity and checks gliding, snapping and slot eviction.
 * The other checks size clamping, the placement of a far point and which prefab names count as
 * objectives.
 */
using System.Numerics;
using ClearMinimap;
using Xunit;

public class Rules
{
    [Fact]
    public void motion_glides_snaps_on_gaps_backward_time_and_jumps_and_evicts_the_oldest_when_full()
    {
        MapMotion motion=new();
        motion.sample(1,Vector2.Zero,1,1f);
        Vector2 glide=motion.sample(1,new(10f,0f),2,1.016f);
        Assert.InRange(glide.X,0.1f,9.9f);
        // Resampling in the same frame (2) with a new target gives back the earlier glide result.
        Assert.Equal(glide,motion.sample(1,new(20f,0f),2,1.016f));
        // A time gap of about 0.48 since the last sample snaps straight to the target.
        Assert.Equal(new(10f,0f),motion.sample(1,new(10f,0f),3,1.5f));
        // Time 1.4 runs backward from 1.5, so the position snaps.
        Assert.Equal(new(12f,0f),motion.sample(1,new(12f,0f),4,1.4f));
        // A 38-unit jump within 0.01 time units snaps.
        Assert.Equal(new(50f,0f),motion.sample(1,new(50f,0f),5,1.41f));
        for(int identity=2; identity<98; identity++)motion.sample(identity,Vector2.Zero,identity+10,1.42f);
        motion.sample(1000,Vector2.Zero,200,1.43f);
        // Identity 1, sampled longest ago, lost its slot and starts afresh at its target; 3 kept its own and glides.
        Assert.Equal(new(20f,0f),motion.sample(1,new(20f,0f),201,1.44f));
        Assert.NotEqual(new(20f,0f),motion.sample(3,new(20f,0f),201,1.44f));
    }

    [Fact]
    public void projection_clamps_the_size_keeps_a_far_bearing_and_reads_objective_prefabs()
    {
        Assert.Equal((200f,360f),(MapProjection.size(100f),MapProjection.size(900f)));
        // The result keeps the input's -0.5 ratio of Y to X, so the bearing survives.
        Assert.Equal(new(133f,-66.5f),MapProjection.place(new(2000f,-1000f),280f));
        Assert.True(MapProjection.objective_icon("QuestPOI(Clone)") && !MapProjection.objective_icon("PropertyPOI"));
    }
}
