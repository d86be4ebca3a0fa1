/*
 * Plain Entry subtype, so a separate handler can target it alone.
 */
namespace JalroLioPages;

public class ExtendedEntry : Entry
{

}
