/*
 * Reads the parameter list of a named stored procedure by running the GetStoredProcedureParameters
 * query through an object context opened from the given DB context, and turns each result row into
 * a PrmReportParameter that holds the parameter's name and data type.
 */
using ApplicationServer.Interfaces;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace FrameworkBO.Util
{
    public class DatabaseStoredProcedures
    {
        public List<IReportParameter> GetParameters(IDBContext dbContext, string storedProcedureName)
        {
            using (var objectContext = dbContext.GetObjectContext("DatabaseStoredProcedures"))
            {
                using (DataSet parametersDataSet = objectContext.DbDataStore.FetchDataSet("GetStoredProcedureParameters",
                    "@name", storedProcedureName))
                {
                    // Only a missing result table raises the error; a first table with no rows
                    // gives an empty list instead.
                    if (parametersDataSet.Tables.Count == 0)
                    {
                        throw new DeveloperException("The stored procedure " + storedProcedureName + " was not found");
                    }

                    var parameters = new List<IReportParameter>();
                    foreach (DataRow parameterRow in parametersDataSet.Tables[0].Rows)
                    {
                        var param = new PrmReportParameter
                        {
                            Name = (string) parameterRow[0]
                        };

                        // Column 0 holds the name and column 1 the type name; a leading "@" is
                        // dropped, so "@StartDate" becomes "StartDate".
                        if (param.Name.StartsWith("@"))
                        {
                            param.Name = param.Name.Substring(1);
                        }

                        param.DataType = (string) parameterRow[1];

                        parameters.Add(param);
                    }

                    return parameters;
                }
            }
        }
    }
}
