/*
 * Declares Root as a DataContainer over Data.Root, adding no members.
 */
using Data;

public class Root : DataContainer<Data.Root>
{
}
