/*
 * Tracks which difficulty-completion awards a player has earned. Award is one entry with earned
 * and newly-earned flags, and Awards wraps a fixed array of them behind a locked static Instance.
 * The struct holds only an array reference, so each copy read from Instance shares the same Award
 * objects, and Apply marking an award through a copy changes the shared set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Common.Options;
using Microsoft.Xna.Framework.Input;

namespace Common
{
	public sealed class Award
	{
		string name;
		string description;
		bool awarded = false;
		string resource;
		int stage;

		public Award()
		{
		}

		public Award(string name, string description, string resource)
		{
			this.name = name;
			this.description = description;
			this.resource = resource;
		}

		public bool IsNew{get;set;}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public int Stage 
		{
			get { return stage; }
			set { stage = value; }
		}
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		public string Resource
		{
			get { return resource; }
			set { resource = value; }
		}
		public bool Awarded
		{
			get { return awarded; }
			set { awarded = value; }
		}

		/// <summary>
		/// Only the name is compared, so entries that differ in description, stage or flags are
		/// still equal; GetAwardIndex relies on this to find a slot.
		/// </summary>
		public override bool Equals(Object obj)
		{
			bool equals = false;
			if (obj is Award)
			{
				Award award = obj as Award;
				equals = name.Equals(award.name);
			}
			return equals;
		}
		
		public override int GetHashCode()
		{
			return name.GetHashCode();
		}
	}

	[Serializable]
	public struct Awards
	{
		

		public static readonly int MaxAwards = 3;
		private static Awards instance = new Awards(MaxAwards);

		public static Awards Instance
		{
			get
			{
				Awards inst;
				lock (typeof(Awards))
				{
					inst = instance;
				}
				return inst;
			}
			set
			{
				lock (typeof(Awards))
				{
					instance = value;
				}
			}
		}

		public Award[] awards;

		public Awards(int max)
		{
			// Indices 0, 1 and 2 are tied to Easy, Medium and Hard in Apply, so MaxAwards must be at
			// least 3.
			awards = new Award[max]; 
			awards[0] = new Award("Beginner Gem", "Completed On Easy", "award1");
			awards[1] = new Award("Apprentice Gem", "Completed on Medium", "award2");
			awards[2] = new Award("Master Dragon Eye", "Completed on Hard", "award3");

		}

		public Award this[int index]
		{
			get { return awards[index]; }
		}

		/// <summary>
		/// Marks and reports an award only the first time, so completing a level twice yields
		/// nothing new the second time.
		/// </summary>
		private void TryAward(int award, List<Award> raw)
		{

			if (!awards[award].Awarded)
			{
				awards[award].Awarded = true;
				awards[award].IsNew = true;
				raw.Add(awards[award]);
			}


		}

		/// <summary>
		/// Returns just the awards newly earned by this completion, lower tiers included: finishing
		/// Hard after Easy was already earned returns the Apprentice Gem and the Master Dragon Eye.
		/// In trial mode nothing is granted and the array is empty.
		/// </summary>
		public Award[] Apply(BaseOptions.Difficulty level)
		{
			List<Award> raw = new List<Award>();
			if (!Guide.IsTrialMode)
			{
				switch (level)
				{
					case BaseOptions.Difficulty.Easy:
						TryAward(0, raw);
						break;
					case BaseOptions.Difficulty.Medium:
						TryAward(0, raw);
						TryAward(1, raw);
						break;
					case BaseOptions.Difficulty.Hard:
						TryAward(0, raw);
						TryAward(1, raw);
						TryAward(2, raw);
						break;
				}
			}
			return raw.ToArray();
		}

		

		internal static Texture2D[] LoadImages(ContentManager content)
		{
			Texture2D[] textures = new Texture2D[MaxAwards];
			return textures;
		}

		/// <summary>
		/// Yields the matching slot, or MaxAwards (3) when no entry has the same name.
		/// </summary>
		internal static int GetAwardIndex(Award award)
		{
			int index = 0;
			foreach(Award a in Instance.awards)
			{
				if(a.Equals(award))
				{
					break;
				}
				index++;
			}
			return index;
		}
	}
}
