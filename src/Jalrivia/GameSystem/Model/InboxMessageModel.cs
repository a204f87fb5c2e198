/*
 * Builds an inbox message from raw server fields. The constructor resolves the definition by
 * metadata id, converts a Unix millisecond timestamp to a DateTime, sets the deletion flag and
 * parses any reward payload. Unread messages with a payload become Reward content with a product
 * id and amount. Marking a message read switches it back to Default content.
 */
using System;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.GameAPIService.InboxMessageAPI;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Model
{
    public class InboxMessageModel
    {
        public enum MessageContent
        {
            Default,
            Reward
        }
        public class InboxMessageType
        {
            public string Id;
            public int Amount;
            public Type PayloadType;

            public enum Type
            {
                Product,
                Currency
            }
        }

        public InboxMessageDefinition Definition { get; private set; }
        public string InstanceId { get; private set; }
        public bool IsRead { get; private set; }//Message was opened to be read
        public bool ToDelete { get; private set; }//If the message should be destroyed after time is up
        public DateTime CreationDate { get; private set; }

        /// <summary>
        /// Day first, for example 05/03/2024 for March 5.
        /// </summary>
        public string ReadableCreationDate
        {
            get
            {
                return CreationDate.ToString("dd/MM/yyyy");
            }
        }

        public InboxMessageType Payload { get; private set; }
        public MessageContent ContentTye;

        /// <summary>
        /// Must run in this order: IsRead is set before ProcessPayload, because payload parsing
        /// depends on it.
        /// </summary>
        public InboxMessageModel(string instanceId, string metadataid, long createDate, bool isRead, object payload)
        {
            InstanceId = instanceId;
            IsRead = isRead;   
            
            GameDataStore gameData = GameDataStore.Instance;
            // The metadata id must exist in InboxMap.
            Definition = gameData.InboxMap[metadataid];
            // createDate is in milliseconds since the Unix epoch, not seconds.
            CreationDate = DateTimeHelper.UnixTimeMillToDateTime(createDate);
            ToDelete = CheckExpiration(CreationDate);

            ProcessPayload(payload);
        }

        private void ProcessPayload(object payload)
        {
            // Read messages and messages without a payload keep Default content and a null
            // Payload.
            if (payload != null && IsRead == false)
            {
                ContentTye = MessageContent.Reward;

                var iapPayload = new { productId = string.Empty, amount = 0 };

                // The payload's text form is parsed as JSON shaped like {"productId": "...",
                // "amount": 2}. Missing fields keep their defaults of an empty id and 0.
                iapPayload = JsonConvert.DeserializeAnonymousType(payload.ToString(), iapPayload);

                Payload = new InboxMessageType() 
                {
                    Id = iapPayload.productId, 
                    Amount = ((int)(iapPayload.amount)), 
                    PayloadType = InboxMessageType.Type.Product 
                };
            }
        }

        public bool CheckExpiration(DateTime dt)
        {
            return false;
        }

        public void MarkForDeletion()
        {
            ToDelete = true;
        }

        /// <summary>
        /// Payload is kept; only the content type returns to Default.
        /// </summary>
        public void MarkAsRead()
        {
            IsRead = true;
            ContentTye = MessageContent.Default;
        }
    }
}
