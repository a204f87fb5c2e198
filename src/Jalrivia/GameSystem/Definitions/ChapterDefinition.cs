/*
 * Wraps one Chapter_DAL row as a chapter record, copying each column straight across. NextChapters
 * carries the ids of the chapters that follow this one, so chapters link to each other by id
 * rather than by object reference. Nothing here resolves those ids.
 */
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class ChapterDefinition
    {
        public ChapterDefinition(Chapter_DAL dal)
        {
            Name = dal.name;
            Id = dal._id;
            Index = dal.index;
            NextChapters = dal.nextChapters;
            StageName = dal.stage;
            Description = dal.description;
            RecommendedLevel = dal.recommendlevel;
            AIDifficulty = dal.aiDifficulty;
            ChapterDifficultyId = dal.chapterDifficultyId;
            FullPortraitName = dal.fullPortraitName;
            ActId = dal.actId;
        }

        public string Name { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Index and Id come from separate columns and need not match.
        /// </summary>
        public int Index { get; set; }
        public List<int> NextChapters { get; set; }
        public string StageName { get; set; }
        public string Description { get; set; }
        public int RecommendedLevel { get; set; }
        public float AIDifficulty { get; set; }
        public int ChapterDifficultyId { get; set; }
        public string FullPortraitName { get; set; }
        public int ActId { get; set; }
    }
}
