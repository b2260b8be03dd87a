/*
 * Sends the GetUserLikesR event, optionally with caller callbacks. It declares UserLikes and
 * UserLike, the shapes of a likes list where each entry carries a user id, name, house, liked
 * flag, like count and integer UTC time.
 */
using Zenrorel.Commands;
using Zenrorel.IO;


namespace DG.Commands.Net
{
    public class GetUserLikesCommand : GameSparksEventCommand
    {
        public GetUserLikesCommand() : base("GetUserLikesR")
        {
        }


        public GetUserLikesCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetUserLikesR", successHandler, errorHandler)
        {
        }

        protected override void OnSuccess(CommandResponse response)
        {
            UserLikes likes = StringSerializationAPI.Deserialize<UserLikes>(response.OriginalData);
            
        }
    }

    public class UserLikes
    {
        public UserLike [] Likes;
    }

    public class UserLike
    {
        public UserLike()
        {
        }

        public string UserId { get; set; }

        public string Name { get; set; }

        public int HouseId { get; set; }

        public bool IsLiked { get; set; }

        public int Likes { get; set; }

        public int UTCTime { get; set; }
        
    }
}
