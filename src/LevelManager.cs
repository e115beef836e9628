/*
 * Stores level data as an asset. It holds a shared list of block prefabs, per-level lists of Block
 * entries that point to those prefabs by index, and level conditions. GetBlockIndex and
 * GetBlockPrefab convert between prefabs and indexes.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu]
public class LevelManager : ScriptableObject 
{	
	public List<GameObject> AllBlocks;
	public List<Level> Levels;
	public List<LevelConditions> LevelConditions;
	/// <summary>
	/// Logs and returns null when levelNumber is past the last level.
	/// </summary>
	public  List<Block> GetBlocks(int levelNumber)
	{
		if(levelNumber < Levels.Count)
		{			
			return Levels[levelNumber].blocks;
		}
		else
		{
			Debug.Log("Level number is out of range. Level count: "+Levels.Count);
			return null;
		}
	}
	/// <summary>
	/// Levels before lastUncompleteLevel pay half, rounded down by integer division, e.g. 15
	/// becomes 7.
	/// </summary>
	public int GetReward(int levelNumber, int lastUncompleteLevel)
	{
		if(levelNumber < lastUncompleteLevel || levelNumber >= Levels.Count)
		{
			return Levels[levelNumber].Reward / 2;
		}
		else return Levels[levelNumber].Reward;
	}
	/// <summary>
	/// Height is 11.5 per block, e.g. 4 blocks give 46.
	/// </summary>
	public float GetLevelHeight(int levelNumber)
	{
		return Levels[levelNumber].blocks.Count * 11.5f;
	}

	/// <summary>
	/// Returns the prefab's index and adds the prefab only if it is not already listed. Returns -1
	/// when the prefab has no AdaptiveBlock.
	/// </summary>
	public int AddBlockInList(GameObject block)
	{
		if(block.GetComponent<AdaptiveBlock>() == null )
		{
			Debug.LogError("This Game object is not have AdaptiveBlock component");
			return -1;
		}
		if(AllBlocks.Contains(block))
		{
			Debug.LogWarning("This block already exist in Block List. Index = "+ AllBlocks.IndexOf(block));
		}
		else AllBlocks.Add(block);
		return AllBlocks.IndexOf(block);
	}
	public int GetBlockIndex(GameObject block)
	{
		if(block == null||block.GetComponent<AdaptiveBlock>() == null)
		{
			Debug.LogError("This Game object is not have AdaptiveBlock component");
			return -1;
		}
		if(!AllBlocks.Contains(block))
		{
			return AddBlockInList(block);			
		}
		else
		{
			return AllBlocks.IndexOf(block);
		}
	}
	public GameObject GetBlockPrefab(int index)
	{		
		return AllBlocks[index];
	}
}
[System.Serializable]
public class Level
{
	public string Name;
	public int Reward;
	public bool isComplete;
	public List<Block> blocks = new List<Block>();
}
[System.Serializable]
public class Block
{
	public int index;
	public int fuelAmount;
}
[System.Serializable]
public class LevelConditions
{
	public string name;
	public int blockCount;
	public bool ignoreNextPossibleBlocks;
	[SerializeField]
	int FuelPercent;
	/// <summary>
	/// Clamps assignments to 0–100, e.g. 150 stores 100. Editing the serialized field in the
	/// Inspector bypasses this clamp.
	/// </summary>
	public int fuelPercent 
	{
		get{return FuelPercent;}
		set
		{ 
			if(value > 100) FuelPercent = 100;
			else if(value < 0) FuelPercent = 0;
			else FuelPercent = value;
		}
	}
	
	public bool water;
	public bool blackHole;
	public bool teleport;			
	public bool air;
	public bool moving;
	public bool falling;
	public bool stick;
	public bool ice;
	public bool bounce;
}
