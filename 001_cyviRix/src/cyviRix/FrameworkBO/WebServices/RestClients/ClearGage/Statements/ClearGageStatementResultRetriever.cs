namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    using System.Linq;
    using System.Collections.Generic;

    using Framework.CustomAttributes;
    using Util.BatchProcessing.BatchProcessLogging;
    using DTO;
    using Neo.Core;

    /// <summary>
    /// Registered as the "Retrieve" instance so the action factory can hand it out for
    /// ClearGageStatementActions.Retrieve.
    /// </summary>
    [InstanceType( ClassName = "ClearGageStatementGenerator", InstanceId = "Retrieve")]
    public class ClearGageStatementResultRetriever : IClearGageStatementAction
    {
        private readonly IClearGageStatementRepository clearGageStatementRepository;

        public ClearGageStatementResultRetriever( IClearGageStatementRepository clearGageStatementRepository )
        {
            this.clearGageStatementRepository = clearGageStatementRepository;
        }

        /// <summary>
        /// Loads generated data, counts PDFs, then sorts; counts do not depend on order, but the
        /// returned list is sorted by account id, then financial center.
        /// </summary>
        public void PerformAction( ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto )
        {
            BatchProcessLogger.Current.Info( $"ClearGage Statement Retrieve - begin Requested Count: {statementCreationDto.Statements.Count()}" );

            clearGageStatementRepository.LoadGeneratedStatementData( objectContext, statementCreationDto );
            statementCreationDto.GeneratedDocumentCount = GeneratedDocumentCount( statementCreationDto );
            // Ordering uses numeric-aware comparison so "9" sorts before "10"; ties on the same
            // account are broken by FinancialCenter using the default string comparer.
            statementCreationDto.Statements = statementCreationDto.Statements
                .OrderBy( s => s.ResponsiblePartyExternalId, new StringAsNumberComparer() )
                .ThenBy( s => s.FinancialCenter )
                .ToList();
            int errorCount = ErrorCount( statementCreationDto );
            BatchProcessLogger.Current.Info( $"ClearGage Statement Retrieve - done Generated Count: {statementCreationDto.GeneratedDocumentCount} ErrorCount: {errorCount}" );
        }

        /// <summary>
        /// A statement counts as generated only when its Pdf is non-null and non-empty.
        /// </summary>
        private int GeneratedDocumentCount( ClearGageStatementCreationDto statementCreationDto )
        {
            int count = statementCreationDto.Statements.Count( statement => !string.IsNullOrEmpty( statement.Pdf ) );
            return count;
        }

        /// <summary>
        /// Only statements explicitly marked IsSuccess == false are counted as errors.
        /// </summary>
        private int ErrorCount( ClearGageStatementCreationDto statementCreationDto )
        {
            int count = statementCreationDto.Statements.Count( statement => statement.IsSuccess == false );
            return count;
        }

        public class StringAsNumberComparer : IComparer<string>
        {
            public int Compare( string x, string y )
            {
                int result = StringLogicalCompare.Compare( x, y );
                return result;
            }
        }

        /// <summary>
        /// Natural-order comparison: runs of digits compare by numeric value, letters compare
        /// case-insensitively, symbols compare by character code.
        /// </summary>
        public class StringLogicalCompare
        {
            public static int Compare( string s1, string s2 )
            {
                // Null sorts before empty, and empty sorts before any non-empty string.
                if( s1 == null && s2 == null )
                {
                    return 0;
                }

                if( s1 == null )
                {
                    return -1;
                }

                if( s2 == null )
                {
                    return 1;
                }
                if( s1.Equals( string.Empty ) && s2.Equals( string.Empty ) )
                {
                    return 0;
                }

                if( s1.Equals( string.Empty ) )
                {
                    return -1;
                }

                if( s2.Equals( string.Empty ) )
                {
                    return 1;
                }

                //Is firstLetter a letter?
                bool firstLetter1 = char.IsLetterOrDigit( s1, 0 );
                bool firstLetter2 = char.IsLetterOrDigit( s2, 0 );
                if( firstLetter1 && !firstLetter2 )
                {
                    return 1;
                }

                if( !firstLetter1 & firstLetter2 )
                {
                    return -1;
                }

                int i1 = 0;
                int i2 = 0;
                int result = 0; //The result to be returned
                do
                {
                    //Scan for numeric region
                    bool s1digit = char.IsDigit( s1, i1 );
                    bool s2digit = char.IsDigit( s2, i2 );

                    if( !s1digit && !s2digit )
                    {
                        //Do a letter or symbol comparison here
                        bool s1Letter = char.IsLetter( s1, i1 );
                        bool s2Letter = char.IsLetter( s2, i2 );
                        // Letter against letter or symbol against symbol compares the characters;
                        // letter against symbol ranks the symbol first.
                        if( s1Letter & s2Letter || !s1Letter && !s2Letter )
                        {
                            if( s1Letter & s2Letter )
                            {
                                //Both are letters so compare lower case
                                result = char.ToLower( s1[i1] ).CompareTo( char.ToLower( s2[i2] ) );
                            }
                            else
                            {
                                //Both are symbols so compare ascii value
                                result = s1[i1].CompareTo( s2[i2] );
                            }

                            if( result != 0 )
                            {
                                return result;
                            }
                        }
                        else
                        {
                            if( !s1Letter & s2Letter )
                            {
                                return -1; //s1 is Symbol
                            }

                            if( s1Letter && !s2Letter )
                            {
                                return 1; //s1 is Letter
                            }
                        }
                    }
                    else if( s1digit & s2digit )
                    {
                        //Must do a numeric comparison to account for possible space padding etc
                        result = CompareNum( s1, ref i1, s2, ref i2 );
                        //If the result is zero we continue around the loop
                        if( result != 0 )
                        {
                            return result;
                        }
                    }
                    else
                    {
                        // A digit sorts before a letter or symbol at the same position.
                        if( s1digit )
                        {
                            return -1;
                        }

                        if( s2digit )
                        {
                            return 1;
                        }
                    }

                    i1++;
                    i2++;

                    //Check for s1 length reached
                    if( i1 >= s1.Length && i2 >= s2.Length )
                    {
                        return 0;
                    }

                    // s1 ran out first while s2 still has characters, so s1 is a prefix-like
                    // shorter string and sorts first.
                    if( i1 >= s1.Length )
                    {
                        return -1;
                    }
                }
                while( i2 < s2.Length );

                //Check for end of sting reached for s2 meaning that s1>s2
                return 1;
            }

            /// <summary>
            /// Leading zeros are skipped, so a longer significant digit run is larger; e.g. "0123"
            /// vs "45": lengths 3 and 2, so 0123 is greater.
            /// </summary>
            private static int CompareNum( string s1, ref int i1, string s2, ref int i2 )
            {
                int nzStart1 = i1; //Offset from i1 to first non zero char
                int nzStart2 = i2; //Offset from i2 to first nonzero char
                int end1 = i1; //Offset from i1 to ending of number region
                int end2 = i2; //Offset from i2 to ending of number region

                ScanNumEnd( s1, i1, ref end1, ref nzStart1 );
                ScanNumEnd( s2, i2, ref end2, ref nzStart2 );

                int indexStart1 = i1; //Hold Current Position for later
                i1 = end1 - 1; //Move i1 to end of number region
                int indexStart2 = i2; //Hold Current Position for later
                i2 = end2 - 1; //Move i2 to end of number region

                //Compare Lengths
                int length1 = end1 - nzStart1; //Length of number in s1
                int length2 = end2 - nzStart2; //Length of number in s2
                if( length1 < length2 )
                {
                    return -1;
                }

                if( length1 > length2 )
                {
                    return 1;
                }

                //Do character by character Comparison as lenghts are same then we can do a straight comparison
                //e.g. 0009 and 0010 Compare 0010-0009 which gives a non zero result of the first ascii difference
                int index1 = nzStart1;
                int index2 = nzStart2;
                while( index1 <= i1 )
                {
                    int result = s1[index1].CompareTo( s2[index2] );
                    if( result != 0 )
                    {
                        return result;
                    }

                    index1++;
                    index2++;
                }

                //Compare the spare length in the integer part as they were equal
                int length1a = end1 - indexStart1;
                int length2a = end2 - indexStart2;
                if( length1a == length2a )
                {
                    return 0;
                }

                if( length1a > length2a )
                {
                    return -1;
                }

                return 1;
            }

            /// <summary>
            /// Sets end to one past the last digit and nzStart to the first non-zero digit; for an
            /// all-zero run nzStart equals end, giving length 0.
            /// </summary>
            private static void ScanNumEnd( string s, int start, ref int end, ref int nzStart )
            {
                nzStart = start; //nz is Non zero Start
                end = start; //Start Both ]off same place
                bool countZeros = true; //Flag to Count Zeros streams
                while( char.IsDigit( s, end ) )
                {
                    if( countZeros )
                    {
                        if( s[end].Equals( '0' ) )
                        {
                            nzStart++;
                        }
                        else
                        {
                            countZeros = false; //Stop Counting Zero's
                        }
                    }

                    end++;
                    // Stops at the end of the string because char.IsDigit would throw on an index
                    // past the end.
                    if( end >= s.Length )
                    {
                        break;
                    }
                }
            }
        }
    }
}
