/*
 * Lists the stage's enemies as one row per group of the same display name and level, highest level
 * first. Open builds the rows and Close destroys them. Initialize centers the rows vertically
 * around this object and sizes the background to 80 units per row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class Menu_MonsterList : EX2D_GUIController {

	[SerializeField]
	exSprite bg;	
	[SerializeField]
	GameObject listItemPrefab;
	
	List<GameObject> listItems = new List<GameObject>();
	
	public struct MonsterGroup{
		public List<CharacterBase> members;
	}
	
	float margin = 50;
	
	public override void Open( string animationName )
	{
		base.Open( animationName );
		
		Initialize();
	}
	
	public override void Close( string animationName )
	{
		ClearListItems();
		base.Close( animationName );
	}
	
	void Initialize(){
		List<MonsterGroup> groups = GetGroups();
		
		// Centers the column. With 3 groups and a margin of 50, topPos is y=50, and the rows land
		// at 50, 0 and −50.
		Vector3 topPos = Vector3.up * (float)(groups.Count - 1) / 2 * margin;
		
		int i = 0;
		foreach( MonsterGroup group in groups ){
			GameObject instance = GameObject.Instantiate( listItemPrefab ) as GameObject;
			instance.transform.parent = this.transform;
			instance.transform.localPosition = Vector3.down * i * margin + topPos;
			instance.GetComponent<MonsterListItem>().Initialize( group );
			
			listItems.Add( instance );
			
			i++;
		}
		
		bg.height = 80 * groups.Count;
		bg.Commit();
	}
	
	void ClearListItems(){
		foreach( GameObject item in listItems ){
			GameObject.Destroy( item );
		}
		listItems.Clear();
	}
	
    List<MonsterGroup> GetGroups(){
		List<MonsterGroup> result = new List<MonsterGroup>();
		
		CharacterBase[] enemies = StageObjectManager.I.NonReserveCharacters.Enemies<CharacterBase>().ToArray();
		// Groups first by display name, then within each name by MonsterParameter.Level.
		IGrouping<string, CharacterBase>[] groups_by_name = enemies.GroupBy( c => { return c.DisplayName; } ).ToArray();
		foreach( IGrouping<string, CharacterBase> group_by_name in groups_by_name ){
			IGrouping<int, CharacterBase>[] groups_by_level = group_by_name.GroupBy( c => { return (c.Parameter as MonsterParameter).Level; }).ToArray();
			foreach( IGrouping<int, CharacterBase> group in groups_by_level ){
				MonsterGroup mg = new MonsterGroup(){
					members = new List<CharacterBase>()
				};
				mg.members.AddRange( group );
				result.Add( mg );
			}
		}
		
		// Sorts by the level of each group's first member, highest first. Groups with equal levels
		// keep their name-grouping order.
		result = result.OrderByDescending( m => (m.members.First().Parameter as MonsterParameter).Level ).ToList();
		
		return result;
    }

}
