// Stand-in of Vectrosity (a line-drawing library): the scripts only import its namespace, so it holds one empty class.
namespace Vectrosity
{
    public class VectorLine { }
}
