using Data.Classes;

namespace MyGUI
{
	/// <summary>
	/// Draws one skill as EquipLabel does an equipment: name in its quality colour, then the level
	/// a hero learns it at and its sale price.
	/// </summary>
	public class SkillLabel : EquipLabel
	{
		protected override string GetText(EquipData skill)
		{
			string text = "Skill\nLearned from hero level " + skill.HeroLevel;
			if (skill.MoneySell > 0)
			{
				text += "\nSell: " + skill.MoneySell + " Gold";
			}
			return text;
		}
	}
}
