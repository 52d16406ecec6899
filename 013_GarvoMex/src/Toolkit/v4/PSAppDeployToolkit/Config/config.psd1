@{
    Assets = @{
        Logo = '..\Assets\AppIcon.png'
        LogoDark = '..\Assets\AppIcon.png'
        Banner = '..\Assets\Banner.Classic.png'
    }

    MSI = @{
        InstallParams = 'REBOOT=ReallySuppress /QB-!'
        LoggingOptions = '/L*V'
        LogPath = '$envWinDir\Logs\Software'
        LogPathNoAdminRights = '$envProgramData\Logs\Software'
        MutexWaitTime = 600
        SilentParams = 'REBOOT=ReallySuppress /QN'
        UninstallParams = 'REBOOT=ReallySuppress /QN'
    }

    Toolkit = @{
        CachePath = '$envProgramData\SoftwareCache'
        CompanyName = 'PSAppDeployToolkit'
        CompressLogs = $false
        LogAppend = $true
        LogDebugMessage = $false
        LogMaxHistory = 10
        LogMaxSize = 10
        LogPath = '$envWinDir\Logs\Software'
        LogPathNoAdminRights = '$envProgramData\Logs\Software'
        LogStyle = 'CMTrace'
        LogWriteToHost = $true
        OobeDetection = $true
        RegPath = 'HKLM:\SOFTWARE'
        RegPathNoAdminRights = 'HKCU:\SOFTWARE'
        RequireAdmin = $true
        SessionDetection = $true
        TempPath = '$envTemp'
        TempPathNoAdminRights = '$envTemp'
        UseRobocopy = $true
    }

    UI = @{
        BalloonNotifications = $true
        BalloonTitle = 'PSAppDeployToolkit'
        DefaultExitCode = 1618
        DeferExitCode = 60012
        DefaultPromptPersistInterval = 60
        DefaultTimeout = 3300
        DialogStyle = 'Fluent'
        DynamicProcessEvaluation = $true
        DynamicProcessEvaluationInterval = 2
        FluentAccentColor = $null
        LanguageOverride = $null
        PromptToSaveTimeout = 120
        RestartPromptPersistInterval = 600
    }
}
