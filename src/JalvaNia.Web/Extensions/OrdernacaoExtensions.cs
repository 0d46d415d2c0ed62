/*
 * Orders a sequence by a key, ascending unless Desc is true, so one call serves both directions.
 */
namespace JalvaNia.Web.Extensions;
public static class OrdernacaoExtensions
{
    public static IOrderedEnumerable<TSource> Ordene<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, bool Desc = false){
        if(Desc) 
            return source.OrderByDescending(keySelector);

        return source.OrderBy(keySelector);
    }
}
