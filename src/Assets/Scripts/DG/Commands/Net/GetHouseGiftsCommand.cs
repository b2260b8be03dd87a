/*
 * Declares the GetHouseGiftsR event command, with or without caller callbacks. It also declares
 * the HouseGifts and HouseGift shapes, where each entry holds a user id, name, house, like state,
 * like count, integer time and gift count.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class GetHouseGiftsCommand : GameSparksEventCommand
    {
        public GetHouseGiftsCommand():base("GetHouseGiftsR")
        {
        }

        public GetHouseGiftsCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler):base("GetHouseGiftsR",successHandler,errorHandler)
        {
        }
    }

    public class HouseGifts
    {
        public HouseGift[] Gifts;
    }

    public class HouseGift
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public int HouseId { get; set; }
        public bool IsLiked { get; set; }
        public int Likes { get; set; }
        public int UTCTime { get; set; }
        public int GiftCount { get; set; }
    }
}
