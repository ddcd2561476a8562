/*
 * Enums in the GameAnalyticsSDK namespace for analytics events: resource flow direction,
 * progression status, user gender and error severity. Each starts with Undefined at 0, so a field
 * left unset reads as Undefined, and the severities rise in order from Debug to Critical.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType  // for resources
    {
        Undefined,
        Source, // !< Add to the currency
        Sink    // !< Deduct from the currency
    }


    public enum GAProgressionStatus // for levels
    {
        Undefined,
        Start,      // mark the start of a level, area or quest
        Complete,   // Succesfully complete a level, area or a quest
        Fail        // Fail to complete a level or area
    }

    public enum GAGender    // for user inside analytics data regarding user demographics
    {
        Undefined,
        /// <summary>
        /// These member names are lowercase, so ToString on them gives lowercase text.
        /// </summary>
        male,
        female
    }

    public enum GAErrorSeverity // Desifnated severity for designapi calls
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error, // Use only when there is something really wrong with the implementation.
        Critical, // Use only when there is something really really wrong with the implementation.
    }
}
