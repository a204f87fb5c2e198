/*
 * Turns an InboxMessage_DAL row into an inbox message template, parsing its type text into the
 * nested MessageType enum. MetadataId holds the row's GOOGLEFU_ID text, while Id holds its numeric
 * id.
 */
using System;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class InboxMessageDefinition
    {
        public enum MessageType
        {
            Default = 0,
            System = 1,
            Event = 2,
            PlayerAction = 3,
            ProgressionReward = 4,
        }

        public string MetadataId;

        public int Id;
        public string title;
        public string description;
        public string ImagePath;
        public MessageType Type;

        /// <summary>
        /// Read-only views of the public lower-case fields, which can still be changed directly.
        /// </summary>
        public string Title { get { return title; } }
        public string Description { get { return description; } }

        public InboxMessageDefinition(InboxMessage_DAL dal)
        {
            MetadataId = dal.GOOGLEFU_ID;
            Id = dal._id;
            ImagePath = dal.imagePath;

            // Unknown type text throws, so a bad row stops construction.
            Type = (MessageType)Enum.Parse(typeof(MessageType), dal.type);
            title = dal.title;
            description = dal.description;
        }
    }
}
