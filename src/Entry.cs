/*
 * Holds one archive listing item: name, directory flag, sizes and modification time.
 */
using System;

namespace ZipRush;

public sealed record Entry(string Name, bool IsDir, long Size, long Packed, DateTime Modified);
