/*
 * Declares no members, so instances carry no data.
 */
namespace DataTransfer.DTO
{
    public class OrigemDeContaAPagarDTO
    {
    }
}
