/*
 * Declares an internal class that has no members.
 */
using POPsMiddleEast_Certify.Helper;
using POPsServiceClient.Models;

namespace POPsAPI.Common
{
    class POPsManagementNotifyServer
    {
    }
}
