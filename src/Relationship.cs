/*
 * How a character stands to another (Character.GetRelationship): enemy on another team, friend on
 * the same, none for what is no character. Team numbers are the TeamID values (players 0,
 * monsters 1); Infos holds each team's colour, as its sensor area is drawn.
 */
using UnityEngine;

public class Relationship
{
	public enum Type
	{
		None,
		Myself,
		Friend,
		Enemy,
	}

	public enum Team
	{
		Player,
		Enemy,
	}

	public class Info
	{
		public Color color;

		public Info(Color color)
		{
			this.color = color;
		}
	}

	/// <summary>Indexed by Team.</summary>
	public static readonly Info[] Infos = new Info[]
	{
		new Info(Color.blue),
		new Info(Color.red),
	};

	public Type type;

	public Relationship(Type type)
	{
		this.type = type;
	}
}
