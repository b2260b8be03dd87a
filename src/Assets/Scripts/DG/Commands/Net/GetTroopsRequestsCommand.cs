/*
 * Requests the pending troop requests and keeps the parsed result on the command: the request
 * list, the top player entry and how many troops the player can still give. OnSuccess starts from
 * a default GetTroopsRequestResult and deserializes the response text only when the response
 * carries data, so callers read the three properties after success. GetTroopsRequestResult,
 * TopPlayerData and GetTroopsRequestData are the shapes the text is read into.
 */
using Zenrorel.Commands;
using System.Collections.Generic;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class GetTroopsRequestsCommand : GameSparksEventCommand
    {
        public GetTroopsRequestsCommand() : base("GetTroopsRequestsR")
        {
        }

        public List<GetTroopsRequestData> troopsRequests { get; private set; }

        public TopPlayerData topPlayer { get; private set; }

        public int GiveableTroopsCount { get; private set; }

        protected override void OnSuccess(CommandResponse response)
        {
            // When the response has no data, these defaults give an empty list, a null topPlayer
            // and a GiveableTroopsCount of 0.
            GetTroopsRequestResult dataResult = new GetTroopsRequestResult();

            if (response.Data != null)
            {
                dataResult = StringSerializationAPI.Deserialize<GetTroopsRequestResult>(
                    response.OriginalData);
            }
            
            // The array is copied into a new list, so later changes to the list leave the
            // deserialized array untouched.
            troopsRequests = new List<GetTroopsRequestData>(dataResult.TroopsRequests);
            topPlayer = dataResult.TopPlayerData;
            GiveableTroopsCount = dataResult.GiveableTroopsCount;

        }
    }

    public class GetTroopsRequestResult
    {
        public GetTroopsRequestResult()
        {

            GiveableTroopsCount = 0;
            TroopsRequests = new GetTroopsRequestData[0];
            this.TopPlayerData = null;
        }


        public int GiveableTroopsCount { get; set; }

        public GetTroopsRequestData[] TroopsRequests { get; set; }

        public TopPlayerData TopPlayerData { get; set; }

    }

    public class TopPlayerData
    {
        public TopPlayerData()
        {
            GivenTroops = 0;
            TotalTrophy = 0;
            Name = string.Empty;
            HouseId = -1;

        }

        public int GivenTroops { get; set; }

        public int TotalTrophy { get; set; }

        public string Name { get; set; }

        public int HouseId { get; set; }

    }

    public class GetTroopsRequestData
    {
        public GetTroopsRequestData()
        {
        }

        public string UserId { get; set; }

        public int HouseId { get; set; }

        public string Name { get; set; }

        public int Likes { get; set; }

        public bool IsLiked { get; set; }

        public int HouseUnitGifts { get; set; }

    }

}
