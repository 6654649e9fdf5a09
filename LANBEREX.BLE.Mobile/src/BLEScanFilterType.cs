/// <summary>
/// Scan filter kinds, numbered 0 to 4 in declared order.
/// </summary>
public enum BLEScanFilterType
{
    FILTER_BY_NAME,
    FILTER_BY_ADDRESS,
    FILTER_BY_UUID,
    FILTER_BY_MFG_DATA,
    FILTER_BY_SERVICE_DATA,
};
