using System;

namespace TORSATRA.Models
{
    /// <summary>
    /// One open hub connection of a signed-in user.
    /// </summary>
    public class OnlineUserDto
    {
        public string UserId { get; set; }
        public string ConnectionId { get; set; }
        public string Phonenumber { get; set; }
        public DateTime LastUsed { get; set; }
    }
}
