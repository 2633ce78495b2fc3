namespace POPsAPI.Models.Enum
{
    public enum SourceTypeEnum { CallCenter }

    public enum ClientActiveEnum { Invalid, Valid, Active }

    public enum SelectedPeriodTabEnum { Day, Month, Year }

    public enum MobileDashboardCallType { }

    /// <summary>
    /// The numbers reach the call centre as ORD_SENDER.StatusEnum.
    /// </summary>
    public enum OrderSenderStatusEnum { Pending, InProcess, Rejected, Departured, CompletedSaleExist, ErrorOrderExist, Arival, BusyOrderRequest }
}
