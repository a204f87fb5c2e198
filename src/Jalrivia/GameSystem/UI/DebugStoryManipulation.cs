/*
 * Debug editor for story progress, shown as three toggle columns: acts, the chapters of the
 * selected act, and the nodes of the selected chapter. Each row is a StoryToggleGroupItem whose
 * label is the act or chapter name, or the node id, and the handlers find the item again by that
 * label. Clicking a row's button selects it and rebuilds the column below; changing its completed
 * toggle updates the info object, cascades to its siblings, and RefreshAll then resyncs every
 * visible toggle from the story. activeAct and activeChapter carry the selection between these
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Model;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Manipulates all items of the story. 
    /// Story -> Acts -> Chapters -> Nodes
    /// </summary>
    public class DebugStoryManipulation : BaseMonoBehaviour
    {
        #region Properties

        /// <summary>
        /// The generic toggle prefab.
        /// </summary>
        public StoryToggleGroupItem TogglePrefab;

        public Transform ActToggleParent;

        public Transform ChapterToggleParent;

        public Transform NodeToggleParent;

        /// <summary>
        /// Header labels that DisplayChapters and DisplayNodes fill with the selected act and
        /// chapter names.
        /// </summary>
        public Text ActiveActName;

        public Text ActiveChapterName;

        #endregion

        #region members and accessors

        private StoryService storyService;

        /// <summary>
        /// A reference to the story.
        /// </summary>
        private StoryInfo story;

        /// <summary>
        /// Set by the act and chapter handlers; the chapter handlers return early while activeAct
        /// is null, and NodeVarCompleted does so while activeChapter is null.
        /// </summary>
        private ActInfo activeAct;
        private ChapterInfo activeChapter;

        /// <summary>
        /// The toggles for the acts.
        /// </summary>
        private List<StoryToggleGroupItem> actToggles = new List<StoryToggleGroupItem>();
        /// <summary>
        /// These lists and actToggles mirror the rows under their parents and are cleared whenever
        /// a column is rebuilt, so RefreshAll and the select-all handlers only touch the current
        /// rows.
        /// </summary>
        private List<StoryToggleGroupItem> chapterToggles = new List<StoryToggleGroupItem>();
        private List<StoryToggleGroupItem> nodeToggles = new List<StoryToggleGroupItem>();
        #endregion


        #region Monobehaviour

        private void Start()
        {
            InitializeStory();
        }

        #endregion

        #region Button Callbacks

        /// <summary>
        /// LockAll changes only the story data; RefreshAll then copies it to the toggles without
        /// firing OnCompleted, so no cascade runs.
        /// </summary>
        public void ResetAll()
        {
            this.story.LockAll();
            this.RefreshAll();
        }

        /// <summary>
        /// Setting isOn fires onValueChanged on each toggle whose value changes, so every such act
        /// goes through ActVarCompleted with its own cascade and refresh.
        /// </summary>
        public void SelectAllActsChanged(bool value)
        {
            for (int i = 0; i < actToggles.Count; i++)
            {
                actToggles[i].CompletedToggle.isOn = value;
            }
        }

        public void SelectAllChaptersChanged(bool value)
        {
            for (int i = 0; i < chapterToggles.Count; i++)
            {
                chapterToggles[i].CompletedToggle.isOn = value;
            }
        }

        /// <summary>
        /// Each changed node runs NodeVarCompleted, so checking all nodes completes them one by one
        /// with a refresh after each.
        /// </summary>
        public void SelectAllNodesChanged(bool value)
        {
            for (int i = 0; i < nodeToggles.Count; i++)
            {
                nodeToggles[i].CompletedToggle.isOn = value;
            }
        }

        public void ApplyChanges()
        {
        }

        #endregion

        /// <summary>
        /// Only the act column is built at start; chapters and nodes appear once a row is selected.
        /// </summary>
        private void InitializeStory()
        {
            storyService = StoryService.Instance;
            story = storyService.Story;

            DisplayActs();
        }

        private void DisplayActs()
        {
            // Clearing the list together with the children keeps actToggles matching the rows on
            // screen.
            this.actToggles.Clear();
            this.ActToggleParent.DestroyChildren();

            foreach (ActInfo act in story.Acts)
            {
                StoryToggleGroupItem actToggle = Instantiate<StoryToggleGroupItem>(TogglePrefab);
                this.actToggles.Add(actToggle);

                // LockableInfo is set before OnCompleted, so the initial sync of CompletedToggle
                // from the act cannot call ActVarCompleted.
                actToggle.LockableInfo = act;

                actToggle.ToggleName.text = act.Definition.Name;
                // worldPositionStays false lets the row take the parent's layout instead of
                // keeping its prefab world position.
                actToggle.transform.SetParent(this.ActToggleParent, false);
                actToggle.OnToggled = ActSelected;
                actToggle.OnCompleted = ActVarCompleted;
            }
        }

        private void DisplayChapters(ActInfo act)
        {
            this.ActiveActName.text = act.Definition.Name;

            this.chapterToggles.Clear();
            this.ChapterToggleParent.DestroyChildren();

            foreach (ChapterInfo chapter in act.Chapters)
            {
                StoryToggleGroupItem chapterToggle = Instantiate<StoryToggleGroupItem>(TogglePrefab);
                this.chapterToggles.Add(chapterToggle);

                chapterToggle.LockableInfo = chapter;

                chapterToggle.ToggleName.text = chapter.Definition.Name;
                chapterToggle.transform.SetParent(this.ChapterToggleParent, false);
                chapterToggle.OnToggled = ChapterSelected;
                chapterToggle.OnCompleted = ChapterVarCompleted;
            }
        }

        private void DisplayNodes(ChapterInfo chapter)
        {
            this.ActiveChapterName.text = chapter.Definition.Name;

            this.nodeToggles.Clear();
            this.NodeToggleParent.DestroyChildren();

            foreach (ChapterNodeInfo chapterNode in chapter.Nodes)
            {
                StoryToggleGroupItem nodeToggle = Instantiate<StoryToggleGroupItem>(TogglePrefab);
                nodeToggle.SelectButton.interactable = false; // disable the playing of nodes
                this.nodeToggles.Add(nodeToggle);

                nodeToggle.LockableInfo = chapterNode;
                                               
                // The label is the node id as text, which NodeVarCompleted parses back with
                // Convert.ToInt32 to find the node.
                nodeToggle.ToggleName.text = chapterNode.Definition.Id.ToString();
                nodeToggle.transform.SetParent(this.NodeToggleParent, false);
                nodeToggle.OnToggled = NodeSelected;
                nodeToggle.OnCompleted = NodeVarCompleted;
            }
        }

        /// <summary>
        /// Refreshes the toggles based on the current state of the story
        /// </summary>
        private void RefreshAll()
        {
            // UpdateLockable mutes each row's OnCompleted while setting its toggles, so refreshing
            // does not re-enter the completion handlers.
            foreach (StoryToggleGroupItem actToggle in this.actToggles)
            {
                actToggle.UpdateLockable();
            }

            foreach (StoryToggleGroupItem chapterToggle in this.chapterToggles)
            {
                chapterToggle.UpdateLockable();
            }

            foreach (StoryToggleGroupItem nodeToggle in this.nodeToggles)
            {
                nodeToggle.UpdateLockable();
            }
        }

        #region Event Handlers

        private void ActSelected(string name)
        {
            // Lookup is by name with FirstOrDefault: acts sharing a name resolve to the first, and
            // an unknown name sets activeAct to null without changing the chapter column.
            this.activeAct = this.story.Acts.FirstOrDefault(a => a.Definition.Name == name);
            if (this.activeAct != null)
            {
                this.DisplayChapters(this.activeAct);
            }
        }

        private void ActVarCompleted(string name, bool value)
        {
            this.activeAct = this.story.Acts.FirstOrDefault(a => a.Definition.Name == name);
            if (this.activeAct != null)
            {
                // Cascade, e.g. with 4 acts: clearing act 1 marks acts 2 and 3 incomplete, while
                // completing act 2 marks acts 0 and 1 complete.
                this.activeAct.SetComplete(value, true);

                int changedActIndex = story.Acts.IndexOf(this.activeAct);

                if (!value)
                {
                    // we locked an act so lets lock all the following acts
                    for (int i = changedActIndex + 1; i < story.Acts.Count; i++)
                    {
                        story.Acts[i].SetComplete(false, true);
                    }
                }
                else
                {
                    // We unlocked an act so lets unlock all the previous acts
                    for (int i = 0; i < changedActIndex; i++)
                    {
                        story.Acts[i].SetComplete(true, true);
                    }
                }

                // The chapter column is rebuilt for the changed act, which also becomes the
                // selected one.
                this.DisplayChapters(this.activeAct);
            }

            // Runs even when no act matched, so the toggles are always resynced with the story.
            this.RefreshAll();
        }

        private void ChapterSelected(string name)
        {
            if (this.activeAct == null)
            {
                return;
            }

            // Chapters are searched only within activeAct, by name.
            this.activeChapter = activeAct.Chapters.FirstOrDefault(c => c.Definition.Name == name);
            if (this.activeChapter != null)
            {
                this.DisplayNodes(this.activeChapter);
            }
        }

        private void ChapterVarCompleted(string name, bool value)
        {
            if (this.activeAct == null)
            {
                return;
            }

            this.activeChapter = this.activeAct.Chapters.FirstOrDefault(c => c.Definition.Name == name);
            if (this.activeChapter != null)
            {
                // Same cascade as for acts, limited to the chapters of activeAct; the node column
                // is then rebuilt for this chapter.
                activeChapter.SetComplete(value, true);

                int changedChapterIndex = this.activeAct.Chapters.IndexOf(this.activeChapter);

                if (!value)
                {
                    // we locked a chapter so lets lock all the following chapters
                    for (int i = changedChapterIndex + 1; i < this.activeAct.Chapters.Count; i++)
                    {
                        this.activeAct.Chapters[i].SetComplete(false, true);
                    }
                }
                else
                {
                    // We unlocked a chapter so lets unlock all the previous chapters
                    for (int i = 0; i < changedChapterIndex; i++)
                    {
                        this.activeAct.Chapters[i].SetComplete(true, true);
                    }
                }

                this.DisplayNodes(this.activeChapter);
            }

            this.RefreshAll();
        }

        private void NodeSelected(string name)
        {

        }

        private void NodeVarCompleted(string name, bool value)
        {
            if (this.activeChapter == null)
            {
                return;
            }

            // Convert.ToInt32 runs for each node compared; labels come from
            // Definition.Id.ToString(), so they parse.
            ChapterNodeInfo node = this.activeChapter.Nodes.FirstOrDefault(n => n.Definition.Id == System.Convert.ToInt32(name));
            if (node != null)
            {
                node.SetComplete(value, false);

                // Cascade within activeChapter's nodes, e.g. clearing node 0 of 3 marks nodes 1
                // and 2 incomplete; the node column is not rebuilt, and RefreshAll updates it
                // instead.
                int changedNodeIndex = this.activeChapter.Nodes.IndexOf(node);

                if (!value)
                {
                    // we locked a node so lets lock all the following nodes
                    for (int i = changedNodeIndex + 1; i < this.activeChapter.Nodes.Count; i++)
                    {
                        this.activeChapter.Nodes[i].SetComplete(false, true);
                    }
                }
                else
                {
                    // We unlocked a node so lets unlock all the previous nodes
                    for (int i = 0; i < changedNodeIndex; i++)
                    {
                        this.activeChapter.Nodes[i].SetComplete(true, true);
                    }
                }
            }

            this.RefreshAll();
        }
        #endregion
    }
}
