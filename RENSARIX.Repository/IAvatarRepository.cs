/*
 * Declares avatar storage, with both a synchronous and an asynchronous way to read the current
 * avatar.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common;

namespace RENSARIX.Repository
{
    public interface IAvatarRepository
    {
        List<Avatar> GetAvatars();

        void StoreAvatar(Avatar avatar);

        Task<Avatar> GetAvatarAsync();

        Avatar GetAvatar();
    }
}
