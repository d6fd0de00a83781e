namespace Data.Responses
{
    public class BaseResponse
    {
    }
}
