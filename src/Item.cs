/*
 * One thing a stage object drops: what (type), which one (id, for cards, weapons, runes, town
 * decorations) and how many (num; for HP and SP spheres the amount they restore).
 */
public class Item
{
	public Refer.ItemType type = Refer.ItemType.None;
	public int id;
	public int num;
}
