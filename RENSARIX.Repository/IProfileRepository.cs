/*
 * Declares synchronous flags and a launch date for the profile; FirstLaunchDate is nullable, so it
 * can report that no date is stored.
 */
using System;

namespace RENSARIX.Repository
{
    public interface IProfileRepository
    {
        bool GetIsTutorialCompleted();

        void SetIsTutorialCompleted(bool complete);

        bool IsOutOfDate();

        void SetIsOutOfDate(bool isOut);

        DateTime? FirstLaunchDate();

        void SetFirstLaunchDate(DateTime date);
    }
}
