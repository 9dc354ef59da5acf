/*
 * Defines the test run status codes and three UI contracts: a message box getter, certificate,
 * nonce and challenge handling, and a forced stop of the running execution.
 */
using AppFrameWork;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;

namespace QiDataResultsModel
{
    public enum TestRunningStatus
    {
        NOT_STARTED,
        RUNNING,
        COMPLETED
        , COMPLETEDTESTCASE = 3
        , Executed = 4
        , InProgress = 5
        , Fail = 6
        , Stopped = 7
        , Executing = 8
        , NotRun = 9
    }


    public interface iUIAppPanel
    {
        WebUIMessage GetMessageBox();
    }


    public interface iUIAuthenticationPanel
    {
        CertRawData certfields(AuthCertificate authCert);

        AuthCertificate certbytes(CertRawData certRawData);

        List<Byte> downloadcert(CertRawData certRawData);

        List<Byte> DownloadCertificateProduct(CertRawData certRawData);

        String FetchRandomNonce();

        ValidationResult validatechallengeauth(AuthChallegeData authChallegeData, out List<Byte> tbsAuth);
    }

    public interface iUIConnectionSetup
    {
        void ForceStopCurrentExecution();
    }
}
