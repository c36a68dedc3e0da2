/*
 * Plain data for one skin: its id, name, text, price and whether it is unlocked.
 */
using UnityEngine;

public class SkinProp
{
	public int uniqueId;
	public string myname;
	public string information;
	public int price;
	public bool unlocked;
}
