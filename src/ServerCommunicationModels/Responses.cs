/*
 * Serializable classes that JsonUtility fills from server JSON. Field names must match the JSON
 * keys, which is why some fields are named _id. Responses that carry an error derive from
 * SimpleResponse, so ParseResponse can read error from any of them.
 */
using System;
using static GameControllers.HallScene.Posters.ViewPoster;

namespace ServerCommunicationModels
{
    [Serializable]
    public class Creator
    {
        public string _id;
        public string email;
    }
    
    [Serializable]
    public class InitialRoom : SimpleResponse
    {
        public string _id;
        public int contentCount;
        public string type;
        public string creator;
        public string updatedAt;
        public string createdAt;
        public string[] leftRooms;
        public string[] rightRooms;
        public string[] bottomRooms;
        public string[] topRooms;
        public bool initialRoom;
        public string title;
        public PosterContent[] contentItems;
    }
    
    [Serializable]
    public class PosterContent
    {
        public string id;
        public string name;
        public string youtubeUrl;
        public string thumbnail;
        public string contentType;
        public string title;
        public string videoType;
        public int slotNumber;
        public string position;

        /// <summary>
        /// Maps videoType: "2D" and "360" select the two video kinds, and any other value,
        /// including null, falls back to IMAGE. The contentType field is not consulted.
        /// </summary>
        public ContentType ContentType
        {
            get
            {
                switch (videoType)
                {
                    case "2D": return ContentType.VIDEO_2D;
                    case "360": return ContentType.VIDEO_360;
                    default: return ContentType.IMAGE;
                }
            }
        }
    }
    
    [Serializable]
    public class SignIn : SimpleResponse
    {
        public string id;
        public int role;
    }
    
    /// <summary>
    /// Does not derive from SimpleResponse, so ParseResponse cannot parse into it; sign-out replies
    /// are parsed as SimpleResponse instead.
    /// </summary>
    [Serializable]
    public class SignOut
    {
        public string error;
        public string success;
    }
    
    [Serializable]
    public class SimpleResponse
    {
        public string error;
    }
}
