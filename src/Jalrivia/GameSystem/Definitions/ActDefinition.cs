/*
 * Copies one act row into public fields; Id comes from the row's _id, and Name, ImageName and
 * Description are kept as the stored strings.
 */
using UnityEngine;

namespace Jalrivia.GameSystem.Definitions
{
	using Jalrivia.GameSystem.DataAccess.DAL;

	public class ActDefinition
	{
        public int Id;

        public string Name;        

        /// <summary>
        /// Index is copied as stored; this class does not use it to order acts.
        /// </summary>
        public int Index;

        public int Difficulty;

        public int RecommendedLevel;

        public string ImageName;

        public string Description;

		public ActDefinition(Act_DAL dal)
		{
            this.Id = dal._id;
            this.Name = dal.name;
            this.Index = dal.index;
            this.Difficulty = dal.difficulty;
            this.RecommendedLevel = dal.recommendedLevel;
            this.ImageName = dal.imageName;
            this.Description = dal.description; 
		}
	}
}
