/*
 * Holds ten on/off gameplay mod flags, all false after construction, and converts them to and from
 * a ten-element int array. ToInts and ToBooleans share one index order, which differs from the
 * field declaration order because BigHitBox sits at index 1. Because they share it, an array
 * written by one reads back to the same flags in the other.
 */
using System;

/// <summary>
/// Stores the state that each Mod is in, and provides transfer between mod "file" / Mod type
/// </summary>
[Serializable]
public class Mods
{
	[UnityEngine.SerializeField]
	public Boolean SmallHitBox;

	[UnityEngine.SerializeField]
	public Boolean DecreasedSpeed;

	[UnityEngine.SerializeField]
	public Boolean SmallFusionDistance;

	[UnityEngine.SerializeField]
	public Boolean FriendlyExplosion;

	[UnityEngine.SerializeField]
	public Boolean IncreasedSpeed;

	[UnityEngine.SerializeField]
	public Boolean CloserCamera;

	[UnityEngine.SerializeField]
	public Boolean NoRespawn;

	[UnityEngine.SerializeField]
	public Boolean SharedFusionControls;

	[UnityEngine.SerializeField]
	public Boolean TimeBomb;

	[UnityEngine.SerializeField]
	public Boolean BigHitBox;


    /// <summary>
    /// A new instance starts with every mod turned off.
    /// </summary>
    public Mods()
    {
        this.SmallHitBox = false;
        this.BigHitBox = false;
        this.DecreasedSpeed = false;
        this.SmallFusionDistance = false;
        this.FriendlyExplosion = false;
        this.IncreasedSpeed = false;
        this.CloserCamera = false;
        this.NoRespawn = false;
        this.SharedFusionControls = false;
        this.TimeBomb = false;
    }

	/// <summary>
	/// Writes 1 for true and 0 for false. For example, only TimeBomb set gives
	/// {0,0,0,0,0,0,0,0,0,1}.
	/// </summary>
	public int[] ToInts()
	{
		return new int[] { 	Convert.ToInt32(this.SmallHitBox), 
							Convert.ToInt32(this.BigHitBox), 
							Convert.ToInt32(this.DecreasedSpeed), 
							Convert.ToInt32(this.SmallFusionDistance), 
							Convert.ToInt32(this.FriendlyExplosion), 
							Convert.ToInt32(this.IncreasedSpeed), 
							Convert.ToInt32(this.CloserCamera), 
							Convert.ToInt32(this.NoRespawn), 
							Convert.ToInt32(this.SharedFusionControls), 
							Convert.ToInt32(this.TimeBomb), 
		};
	}

	/// <summary>
	/// Any nonzero value, such as 2 or -1, reads as true.
	/// </summary>
	public void ToBooleans(int[] Ints)
	{
		// Any other length leaves all flags unchanged without error, and a null array throws here.
		if (Ints.Length == 10)
		{
			this.SmallHitBox = Ints[0] == 0 ? false : true;
			this.BigHitBox = Ints[1] == 0 ? false : true;
			this.DecreasedSpeed = Ints[2] == 0 ? false : true;
			this.SmallFusionDistance = Ints[3] == 0 ? false : true;
			this.FriendlyExplosion  = Ints[4] == 0 ? false : true;
			this.IncreasedSpeed = Ints[5] == 0 ? false : true;
			this.CloserCamera = Ints[6] == 0 ? false : true;
			this.NoRespawn  = Ints[7] == 0 ? false : true;
			this.SharedFusionControls  = Ints[8] == 0 ? false : true;
			this.TimeBomb = Ints[9] == 0 ? false : true;
		}
	}
}
