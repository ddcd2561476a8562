/*
 * Draws one main lightning bolt with three to five random side branches and reports completion
 * once every bolt has ended. Initialize spawns all the bolts. The owner then calls UpdateBranch
 * and Draw each frame and destroys the branch when IsComplete turns true.
 */
using UnityEngine;
using System.Collections.Generic;

internal class BranchLightning : MonoBehaviour 
{
	private List<GameObject> boltsObj = new List<GameObject>();
	public bool IsComplete
	{
		get { return boltsObj.Count == 0; }
	}
	
	public Vector2 Start { get; private set; }
	public Vector2 End { get; private set; }
	
	public void Initialize(Vector2 start, Vector2 end, GameObject boltPrefab)
	{
		Start = start;
		End = end;
		
		var obj = (GameObject)GameObject.Instantiate(boltPrefab);
		LightningBolt bolt = obj.GetComponent<LightningBolt>();
		bolt.Initialize(5);
		bolt.ActivateBolt(start, end, Color.white, 1);
		
		boltsObj.Add(obj);
		
		// Integer Random.Range excludes the upper bound, so this gives 3, 4 or 5 branches.
		int branchCount = UnityEngine.Random.Range(3, 6);
		
		Vector2 distVec = end - start;
		
		List<float> dists = new List<float>();
		
		for(int i = 0; i < branchCount; ++i)
		{
			dists.Add(UnityEngine.Random.value);
		}
		
		// Sorting places each branch farther along the main bolt than the one before, and even and
		// odd branches tilt +30 and -30 degrees.
		dists.Sort();
		
		for (int i = 0; i < dists.Count; i++)
		{
			Vector2 point = bolt.GetPoint(dists[i]);
			Quaternion rotation = Quaternion.AngleAxis(30 * ((i & 1) == 0 ? 1 : -1 ), new Vector3(0, 0, 1));
			// Branches get shorter toward the end: a branch starting halfway along reaches 0.25 to
			// 0.375 of the main bolt's length.
			Vector2 branchEnd = point + (Vector2)(rotation * (UnityEngine.Random.Range(0.5f, 0.75f) * distVec * (1 - dists[i])));
			
			var branchObj = (GameObject)GameObject.Instantiate(boltPrefab);
			LightningBolt branchBolt = branchObj.GetComponent<LightningBolt>();
			branchBolt.Initialize(5);
			branchBolt.ActivateBolt(point, branchEnd, Color.white, 1);
			
			boltsObj.Add(branchObj);
		}
	}
	
	public void UpdateBranch()
	{
		// Walking backwards lets finished bolts be removed and destroyed during the loop.
		for (int i = boltsObj.Count - 1; i >= 0; i--)
		{
			var obj = boltsObj[i];
			LightningBolt bolt = obj.GetComponent<LightningBolt>();
			bolt.UpdateBolt();
			if(bolt.IsComplete)
			{
				boltsObj.RemoveAt(i);
				GameObject.Destroy(obj);
			}
		}
	}
	
	public void Draw()
	{
		foreach(var obj in boltsObj)
        {
            obj.GetComponent<LightningBolt>().Draw();
        }
	}
}
