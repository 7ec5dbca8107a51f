/*
 * Provides the shared data-access object for the DisbursementForClient table, which links
 * disbursements to clients. It adds a bulk update that sets the billed flag of these links for one
 * client.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud{
    internal class DisbursementClientRelationshipCrud : Crud<DisbursementClientRelationship> {
        private static DisbursementClientRelationshipCrud _instance;

        private DisbursementClientRelationshipCrud() {
        }

        public static DisbursementClientRelationshipCrud Instance{
            get{
                if (_instance == null){
                    _instance = new DisbursementClientRelationshipCrud();
                }
                return _instance;
            }
        }

        public override string TableName => "DisbursementForClient";


        /// <summary>
        /// Null or empty ids change nothing. Otherwise one command sets the billed flag to value on
        /// every not deleted link between the given client and any of the given disbursements;
        /// deleted links keep their flag.
        /// </summary>
        public void MarkAsBilled(Guid clientId, ICollection<Guid> disbursementIds, bool value) {
            if (disbursementIds == null || disbursementIds.Count == 0) {
                return;
            }

            // Only used to read the column name suffixes, which are appended to the table name.
            DisbursementClientRelationship tmpRelationshipData = new DisbursementClientRelationship();

            IDbUpdateCommand tmpCommand = DataCommandFactory.Instance.GetUpdateDataCommand();

            tmpCommand.TableName = this.TableName;
            tmpCommand.Where.AddWhere($"{this.TableName}IsDeleted", false);
            tmpCommand.Where.AddWhere($"{this.TableName}{tmpRelationshipData.DisbursementId.DatabaseField}", disbursementIds);
            tmpCommand.Where.AddWhere($"{this.TableName}{tmpRelationshipData.ClientId.DatabaseField}", clientId);
            tmpCommand.AddValue($"{this.TableName}{tmpRelationshipData.IsBilled.DatabaseField}", value);

            tmpCommand.Execute();
        }

    }
}
