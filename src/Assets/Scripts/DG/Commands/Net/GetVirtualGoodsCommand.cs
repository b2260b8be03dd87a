/*
 * Sends the GetVirtualGoodsR event with no payload. It declares VirtualGoodsResponse, an array of
 * VirtualGood items, each with a name, description, integer price and image URL string.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class GetVirtualGoodsCommand : GameSparksEventCommand
    {
        public GetVirtualGoodsCommand() : base("GetVirtualGoodsR")
        {
        }
    }

    public class VirtualGoodsResponse
    {
        public VirtualGoodsResponse()
        {
        }

        public VirtualGood[] Items { get; set; }

    }

    public class VirtualGood
    {
        public VirtualGood()
        {
        }

        public string name { get; set; }

        public string description { get; set; }

        public int price { get; set; }

        public string image_url { get; set; }

    }


}
