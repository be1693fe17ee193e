/*
 * File operation modes: Single is 0, Multiple is 1 and MultipleParallel is 2.
 */
using System;

namespace JalvaDor.Contracts.FileOperations
{
    public enum FileOperationMode
    {
        Single,
        Multiple,
        MultipleParallel
    }
}
